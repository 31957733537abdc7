/*
 * Contract for entities that recompile asynchronously against a given viewport layout and return a
 * Task to await.
 */
using devDept.Eyeshot;
using System.Threading.Tasks;

namespace cyleLio.Model
{
    public interface IEntityCompileAsync
    {
        Task ReCompileAsync(ViewportLayout viewportLayout);
    }
}
