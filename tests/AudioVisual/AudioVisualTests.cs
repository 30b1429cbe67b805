/*
 * Checks that AVManager pulls call recordings and voicemails from a Pbx and imports them. The test
 * writes random bytes as one WAV file under "recordings" and one under "voicemails" in a fresh
 * temporary folder, and serves that folder through a Pbx on the configured PBXServerPort. It then
 * polls the Phone table until both calls appear. Finally it compares each call's state and dialed
 * number, and the bytes of the file stored for it, with what was written.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using PbxStandIn;
using PELDEBEX.ServerCluster.AudioVisual;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Phone;
using PELDEBEX.Tests.Database;
using Xunit;

namespace PELDEBEX.Tests.AudioVisual
{
    public class AudioVisualTests
    {
        [Fact]
        public void TheManagerFetchesRecordingsAndVoicemailsFromThePbxAndImportsThem()
        {
            string pbxFolder = Path.Combine(Path.GetTempPath(), "pbx" + Guid.NewGuid().ToString("N"));
            // The fixed seed makes the file contents repeatable, and the final byte comparisons
            // check them.
            var random = new Random(7);
            byte[] recording = new byte[10000], voicemail = new byte[5000];
            random.NextBytes(recording);
            random.NextBytes(voicemail);
            Directory.CreateDirectory(Path.Combine(pbxFolder, "recordings"));
            Directory.CreateDirectory(Path.Combine(pbxFolder, "voicemails"));
            // The caller number before the dash is what the Phone query looks up later, and the
            // part after it is asserted as the dialed number.
            File.WriteAllBytes(Path.Combine(pbxFolder, "recordings", "5550101-200.wav"), recording);
            File.WriteAllBytes(Path.Combine(pbxFolder, "voicemails", "5550102-300.wav"), voicemail);

            // Starting with an empty list makes Count 0, so the polling loop runs at least once.
            IList<Phone> calls = new Phone[0];
            using (Access access = Db.Open())
            using (new Pbx(int.Parse(ConfigurationManager.AppSettings["PBXServerPort"]), pbxFolder))
            {
                AVManager.Instance.Start();
                var numbers = new Parameters();
                numbers.Add("@recorded", "5550101");
                numbers.Add("@voicemail", "5550102");
                // The loop queries at most 100 times with a 200 ms sleep after each query, so it
                // waits about 20 seconds, and it stops as soon as both rows are loaded.
                for (int i = 0; i < 100 && calls.Count < 2; i++, Thread.Sleep(200))
                    calls = EntityDao<Phone>.LoadAll(access, "SELECT * FROM Phone WHERE CVcallerNumber IN (@recorded, @voicemail) ORDER BY CVcallerNumber", numbers);
                AVManager.Instance.Stop();

                // The ORDER BY on caller number puts 5550101 first, so index 0 is the recorded
                // call and index 1 is the voicemail.
                Assert.Equal(new[] { CallState.Connected, CallState.Voicemail }, calls.Select(c => c.CallState).ToArray());
                Assert.Equal(new[] { "200", "300" }, calls.Select(c => c.DialNumber).ToArray());
                var ps = new Parameters();
                ps.Add("@id", calls[0].RecordingId);
                ps.Add("@type", "Recording");
                // CVname holds a file path, and that file must contain exactly the bytes that were
                // written to the Pbx folder.
                Assert.Equal(recording, File.ReadAllBytes(EntityDao.Load<string>(access, "SELECT CVname FROM Recording WHERE CVid=@id AND CVtype=@type", ps)));
                ps = new Parameters();
                ps.Add("@id", calls[1].RecordingId);
                ps.Add("@type", "Voicemail");
                Assert.Equal(voicemail, File.ReadAllBytes(EntityDao.Load<string>(access, "SELECT CVname FROM Recording WHERE CVid=@id AND CVtype=@type", ps)));
                Assert.Equal("1", new StorageManager().GetGPIIClientLogLastRecId());
            }
        }
    }
}
