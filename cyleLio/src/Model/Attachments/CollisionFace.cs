/*
 * Mesh subclass that also carries a tooth number string.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;

namespace cyleLio.Model.Attachments
{
    public class CollisionFace :Mesh
    {
        public string ToothNum { get; set; }
    }
}
