using System.Windows.Input;

namespace cymeTo.Windows.Helpers
{
	// Handler for the start of a drag operation.
	public delegate void StartDragEventHandler( object sender, MouseEventArgs e );
}
