/*
 * Declares a selected-status handler whose argument type is the base EventArgs.
 */
using System;

namespace cyleLio.Core.Model
{
    public delegate void SelectedStatusChangedEventHandler(object sender, EventArgs e);
}
