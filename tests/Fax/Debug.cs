using System.Linq;
namespace PELDEBEX.Tests.FaxJobs
{
    public class FaxDebug
    {
        [Xunit.Fact]
        public void Dbg()
        {
            var f = PELDEBEX.Client.ClientStart.Start();
            System.Console.WriteLine("main=" + f);
            foreach (var i in PELDEBEX.Client.Framework.ModuleInfoCollection.InstanceOf().GetAllModuleInfos())
                if (i.NumItems > 0) System.Console.WriteLine(i.Name + " " + i.NumItems);
            f.Show();
            System.Console.WriteLine("shown");
        }
    }
}
