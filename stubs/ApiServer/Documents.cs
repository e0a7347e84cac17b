// Stand-in for the cooperative's mobile API (see Program.cs): /api/Documents, each file made on request (a
// one-page PDF, a PNG of one colour).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace Calnorex.ApiServer
{
    /// <summary>
    /// /api/Documents: the documents listed in data.json, rendered on request as a one-page PDF
    /// showing their title or as a small PNG of their colour.
    /// </summary>
    public static class Documents
    {
        public static object Download(ApiCall c)
        {
            var id = c.LongParam("idDocument") ?? throw new ApiError(400, "idDocument", "Document manquant.");
            var type = c.Query("typeDocument");
            var document = c.State.List("documents").FirstOrDefault(d => (long)d["id"] == id && string.Equals((string)d["typeDocument"], type, StringComparison.OrdinalIgnoreCase))
                ?? throw new ApiError(404, "idDocument", $"Document inconnu : {type} {id}");
            return (string)document["format"] == "png"
                ? new RawAnswer("image/png", Png((string)document["couleur"] ?? "#3C8D2F"))
                : new RawAnswer("application/pdf", Pdf((string)document["titre"]));
        }

        /// <summary>A valid one-page PDF with the text on it.</summary>
        public static byte[] Pdf(string text)
        {
            var safe = new string((text ?? string.Empty).Select(ch => ch < 128 ? ch : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var content = $"BT /F1 16 Tf 50 780 Td ({safe}) Tj ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objects.Length];
            for (var i = 0; i < objects.Length; i++)
            {
                offsets[i] = pdf.Length;
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append($"{offset:D10} 00000 n \n");
            }
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>A valid 32×32 PNG filled with the colour (#RRGGBB).</summary>
        public static byte[] Png(string colour)
        {
            const int size = 32;
            var rgb = Convert.FromHexString(colour.TrimStart('#'));
            var raw = new byte[size * (1 + size * 3)];
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    Array.Copy(rgb, 0, raw, y * (1 + size * 3) + 1 + x * 3, 3);
                }
            }
            using var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw);
            }
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            header[3] = size;
            header[7] = size;
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BigEndian((uint)data.Length));
            png.Write(body);
            png.Write(BigEndian(Crc32(body)));
        }

        private static byte[] BigEndian(uint value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        private static uint Crc32(byte[] bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
