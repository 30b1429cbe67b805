/*
 * Declares the handler signatures for previewing a fax item and for reporting progress while a fax
 * preview loads.
 */
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Viewer.EventArgs;

namespace PELDEBEX.Client.Workstation.FaxStation
{
	/// <summary>
	/// Preview Item (Fax)
	/// </summary>
	public delegate void PreviewItemDelegate(object sender, NewFaxEventArgs args);

    public delegate void PreviewProgressDelegate(object sender, LoadingFaxlEventArgs args);
}
