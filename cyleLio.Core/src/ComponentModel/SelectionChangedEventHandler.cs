/*
 * Declares a selection handler whose argument type is the base EventArgs.
 */
using System;

namespace cyleLio.Core.ComponentModel
{
    public delegate void SelectionChangedEventHandler(object sender, EventArgs e);
}
