/*
 * Subclasses the Eyeshot ViewportLayout with no added behavior, marked so that it appears in
 * designer toolboxes.
 */
using System.Windows;
using System.Windows.Controls;
using devDept.Eyeshot;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cyleLio.Windows.Controls
{
    [ToolboxItem(true)]
    public class ViewportLayoutEx : ViewportLayout
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewportLayoutEx()
        {
        }
    }
}
