/*
 * Declares two handler signatures, one for drag start and one for drag end, both passing plain
 * EventArgs.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core;
using System;

namespace cyleLio.Manipulation
{
    public delegate void PieCylinderEndDraggingHandler(object sender, EventArgs e);

    public delegate void PieCylinderStartDraggingHandler(object sender, EventArgs e);
}
