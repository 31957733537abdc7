/*
 * Adds a DrawInOverlay method, taking DrawParams, to the Eyeshot IEntity contract.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace cyleLio.Core.Model
{
   public interface IDrawableInOverlay : IEntity
    {
       void DrawInOverlay(DrawParams data);
    }
}
