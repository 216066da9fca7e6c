// Part of the calculation server stand-in: results computed plainly from the request's rooms,
// manifolds and pipe spacings, written as two small PDF files, and the e-mail to the project's
// recipients written to an outbox folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TalnoVo.Smart.Core;

namespace Backend
{
    /// <summary>
    /// Turns a calculation request into per-room results. Calculate walks every storey's rooms and
    /// gives each room the manifold it selected, or else the storey's first manifold. It picks a
    /// spacing with Spacing, derives the pipe length and circuit count from it, and totals the pipe
    /// per manifold. For example, a 20 m² room at a spacing named "15" needs 20 / 0.15 ≈ 133 m of
    /// pipe, and Math.Ceiling(133 / 100) gives 2 circuits. Spacing names must parse as numbers,
    /// because Centimetres reads them with double.Parse. The room and manifold lines become two
    /// PDFs, which JoinStreams joins into one stream; their lengths fill ResultsFileInfo in the
    /// same order.
    /// </summary>
    public class Calculation
    {
        /// <summary>A heating circuit holds at most this much pipe.</summary>
        private const double MaxCircuitLength = 100;

        private readonly MobileAppStartupDataResult _catalogue;
        private readonly string _outbox;

        public Calculation(MobileAppStartupDataResult aCatalogue, string anOutbox)
        {
            _catalogue = aCatalogue;
            _outbox = anOutbox;
        }

        public MobileAppCalculationResult Calculate(MobileAppCalculationRequest aRequest)
        {
            var system = aRequest.GeneralSettings?.FloorSystem ?? 0;
            if (_catalogue.Systems.Entries.All(e => e.Metka != system))
            {
                return new MobileAppCalculationResult { ResultInfo = new MobileAppCalcResultInfo { ExceptionMessage = $"The floor system {system} is not in the catalogue." } };
            }

            var errors = new List<MobileAppError>();
            var results = new List<MobileAppRoomResult>();
            var parameters = new List<string>();
            var materials = new List<string>();
            var pipeLengths = new Dictionary<MobileAppManifold, double>();
            foreach (var storey in aRequest.Storeys ?? new MobileAppStorey[0])
            {
                var manifolds = storey.Manifolds ?? new MobileAppManifold[0];
                foreach (var room in storey.Rooms ?? new MobileAppRoom[0])
                {
                    var manifold = manifolds.FirstOrDefault(m => m.Id == room.SelectedManifoldForPGId) ?? manifolds.FirstOrDefault();
                    if (manifold == null)
                    {
                        errors.Add(new MobileAppError { Level = 0, Code = 1, Message = $"Room {room.Name} has no manifold on storey {storey.Name}", ItemIds = room.Id.ToString(CultureInfo.InvariantCulture) });
                        continue;
                    }

                    var area = room.Area?.Value ?? 0;
                    var spacing = Spacing(room, aRequest.GeneralSettings, area);
                    var length = spacing == null ? 0 : area / (Centimetres(spacing) / 100);
                    var circuits = length <= 0 ? 0 : (int)Math.Ceiling(length / MaxCircuitLength);
                    results.Add(new MobileAppRoomResult { RoomId = room.Id, AssignedManifoldForPGId = manifold.Id, OdstepUkladaniaPG = spacing?.Name, IloscPG = circuits });
                    pipeLengths[manifold] = (pipeLengths.TryGetValue(manifold, out var sum) ? sum : 0) + length;
                    parameters.Add(Invariant($"{storey.Name} / {room.Name}: area {area:0.0} m2, heat output {room.ReqHeatOutput?.Value ?? 0:0} W, spacing {spacing?.Name} cm, {circuits} circuit(s), manifold {manifold.Name}"));
                }
            }

            foreach (var pair in pipeLengths)
            {
                materials.Add(Invariant($"Manifold {pair.Key.Name}: pipe {Math.Ceiling(pair.Value):0} m, {results.Where(r => r.AssignedManifoldForPGId == pair.Key.Id).Sum(r => r.IloscPG)} circuit(s)"));
            }

            var projectName = aRequest.ProjectData?.ProjectName;
            // A calculation that an error of level 0 stopped has no result files.
            var files = errors.Any(e => e.Level == 0) ? new (string, byte[])[0] : new[]
            {
                ("materials.pdf", Pdf("List of materials: " + projectName, materials)),
                ("parameters.pdf", Pdf("Parameters: " + projectName, parameters))
            };
            CloudStreamUtils.JoinStreams(files.Select(f => new MemoryStream(f.Item2)), out var joined, out var lengths);
            var result = new MobileAppCalculationResult
            {
                CalculationSummary = $"{results.Count} room(s), {results.Sum(r => r.IloscPG)} circuit(s), {errors.Count} error(s)",
                ResultInfo = new MobileAppCalcResultInfo { ErrorEntries = errors.ToArray() },
                RoomResults = results.ToArray(),
                ResultsToDisplay = joined,
                ResultsFileInfo = files.Select((f, i) => new MobileAppResultsFileInfo { ResultFileName = f.Item1, ResultFileLength = lengths[i] }).ToArray()
            };
            if (aRequest.SendEmailAfter)
            {
                result.SendMailSuccess = Send(aRequest.ProjectData, result.CalculationSummary, files);
            }

            return result;
        }

        /// <summary>
        /// Of the spacings chosen for the room (else for the project), the widest that still gives
        /// the room's heat output, at about 100 W/m² for 10 cm; the narrowest when none does.
        /// </summary>
        private MobileAppPipeSpacing Spacing(MobileAppRoom aRoom, MobileAppGeneralSettings aSettings, double anArea)
        {
            var system = aSettings?.FloorSystem ?? 0;
            var available = (_catalogue.PipeSpacings ?? new MobileAppPipeSpacing[0]).Where(s => s.ForSystem == system || s.ForSystem == 0).ToList();
            var mask = aRoom.PipeSpacing != 0 ? aRoom.PipeSpacing : aSettings?.PipeSpacing ?? 0;
            var chosen = available.Where(s => (mask & (1L << s.Value)) != 0).OrderBy(Centimetres).ToList();
            if (chosen.Count == 0)
            {
                chosen = available.OrderBy(Centimetres).ToList();
            }

            var load = anArea > 0 ? (aRoom.ReqHeatOutput?.Value ?? 0) / anArea : 0;
            return chosen.LastOrDefault(s => 1000 / Centimetres(s) >= load) ?? chosen.FirstOrDefault();
        }

        private static double Centimetres(MobileAppPipeSpacing aSpacing) => double.Parse(aSpacing.Name, CultureInfo.InvariantCulture);

        private static string Invariant(FormattableString aText) => aText.ToString(CultureInfo.InvariantCulture);

        /// <summary>Writes the mail with the result files to the outbox; false when it has no recipient.</summary>
        private bool Send(MobileAppProjectData aData, string aSummary, (string Name, byte[] Bytes)[] aFiles)
        {
            var recipients = new[] { aData?.DesignerEmailAddresses, aData?.ClientEmail, aData?.AdditionalEmail1, aData?.AdditionalEmail2, aData?.PartnerEmail }
                .Where(r => !string.IsNullOrWhiteSpace(r)).Distinct().ToList();
            if (recipients.Count == 0)
            {
                return false;
            }

            const string boundary = "results";
            var mail = new StringBuilder()
                .Append("To: ").AppendLine(string.Join(", ", recipients))
                .Append("Subject: Project ").AppendLine(aData.ProjectName)
                .AppendLine("MIME-Version: 1.0")
                .AppendLine($"Content-Type: multipart/mixed; boundary={boundary}").AppendLine()
                .AppendLine("--" + boundary).AppendLine("Content-Type: text/plain; charset=utf-8").AppendLine()
                .AppendLine(aSummary);
            foreach (var file in aFiles)
            {
                mail.AppendLine("--" + boundary)
                    .AppendLine($"Content-Type: application/pdf; name={file.Name}")
                    .AppendLine("Content-Transfer-Encoding: base64").AppendLine()
                    .AppendLine(Convert.ToBase64String(file.Bytes, Base64FormattingOptions.InsertLineBreaks));
            }

            mail.AppendLine("--" + boundary + "--");
            Directory.CreateDirectory(_outbox);
            File.WriteAllText(Path.Combine(_outbox, $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}.eml"), mail.ToString());
            return true;
        }

        /// <summary>A one-page PDF listing the lines under the title.</summary>
        public static byte[] Pdf(string aTitle, IEnumerable<string> aLines)
        {
            string Escape(string s) => new string(s.Select(c => c < 128 ? c : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var text = new StringBuilder("BT /F1 14 Tf 40 800 Td (" + Escape(aTitle) + ") Tj /F1 10 Tf");
            foreach (var line in aLines)
            {
                text.Append(" 0 -16 Td (" + Escape(line) + ") Tj");
            }

            text.Append(" ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }

            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append($"{offset:0000000000} 00000 n \n");
            }

            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
