/*
 * Declares an asynchronous recompile against a ViewportLayout, returning a Task to await.
 */
using System.Threading.Tasks;
using devDept.Eyeshot;

namespace cyleLio.Core.Model
{
    public interface IEntityCompileAsync
    {
        Task ReCompileAsync(ViewportLayout viewportLayout);
    }
}
