/*
 * Wraps a fax so that its text form, through ToString, is the fax's From value.
 */
using PELDEBEX.ServerCluster.Fax;

namespace PELDEBEX.Client.Workstation.FaxStation
{
	using Fax = PELDEBEX.ServerCluster.Fax.Fax;
	public class FaxItemHelper
	{
		public Fax fax;

		public FaxItemHelper(Fax fax)
		{
			this.fax = fax;
		}

		public override string ToString()
		{
			return fax.From;
		}
	}
}
