/*
 * Names a two-way join orientation, where Horizontal is 0 and Vertical is 1.
 */
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Geometry;
using System.Windows;

namespace cyleLio.Extensions
{
    public enum JoinMode
    {
        Horizontal,
        Vertical
    }
}
