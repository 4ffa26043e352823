using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TView
{
    /// <summary>
    /// The chart file (.txv): the title and every curve of a chart with its points.
    ///
    /// The file is UTF-8 text, lines ended by "\n". It starts with header lines "name value",
    /// ended by an empty line:
    ///   txv 1                    the format and its version; always the first line
    ///   encrypted yes|no
    ///   salt BASE64              16 random bytes; in a file written with a user name and password
    ///   iv BASE64                the AES initialisation vector; in an encrypted file
    ///   signature BASE64         in a signed file
    /// The content follows. Plain, it is these lines:
    ///   title TITLE
    ///   curve DEVICE_DATA_ID PORT CHANNEL_TYPE NAME    CHANNEL_TYPE is a DeviceChannelType name
    ///   point TIME VALUE                               a point of the curve above it
    /// TIME is DateTime's round-trip format ("o"), VALUE the round-trip format ("R") of the value in
    /// the curve's units (Celsius, %RH, hectopascals), both in the invariant culture. Line breaks
    /// in a title or a name are written as spaces.
    ///
    /// Written with a user name and password, the file is encrypted and signed. Encrypted, the
    /// content is the plain content encrypted with AES-256 (CBC, PKCS7 padding) under a key made
    /// from the password and the salt, in base64, 76 characters a line. The signature is
    /// HMAC-SHA256 over every line of the file but the signature line (each with its "\n"),
    /// under a key made from the user name, "\n" and the password, with the same salt. Both keys
    /// come from Rfc2898DeriveBytes (SHA-256, 10000 iterations), 32 bytes each.
    /// </summary>
    public static class txv
    {
        private const string FORMAT_LINE = "txv 1";
        private const int ITERATIONS = 10000;

        /// <summary>
        /// Writes the chart encrypted and signed with the user information (UserInfo); while none
        /// is kept, neither.
        /// </summary>
        public static void write(ChartData chart, string filename)
        {
            string user, pass;
            UserInfo.Instance.GetUserInfo(out user, out pass);
            write(chart, filename, user, pass);
        }

        /// <summary>
        /// Writes the chart encrypted with the password and signed with the user name and
        /// password; with a null user name, neither.
        /// </summary>
        public static void write(ChartData chart, string filename, string user, string pass)
        {
            bool secure = (user != null);
            List<string> content = new List<string>();
            content.Add("title " + OneLine(chart.Title));
            foreach (Curve curve in chart.GetCurves())
            {
                content.Add("curve " + curve.DeviceDataID.ToString(CultureInfo.InvariantCulture) + " "
                    + curve.Port.ToString(CultureInfo.InvariantCulture) + " "
                    + curve.ChannelType.ToString() + " " + OneLine(curve.Name));
                foreach (var point in curve.GetPoints())
                {
                    content.Add("point " + point.Time.ToString("o", CultureInfo.InvariantCulture) + " "
                        + point.Value.ToString("R", CultureInfo.InvariantCulture));
                }
            }

            List<string> lines = new List<string>();
            lines.Add(FORMAT_LINE);
            lines.Add("encrypted " + (secure ? "yes" : "no"));
            if (secure)
            {
                byte[] salt = RandomBytes(16);
                lines.Add("salt " + Convert.ToBase64String(salt));
                using (Aes aes = Aes.Create())
                {
                    aes.Key = DeriveKey(pass, salt);
                    aes.GenerateIV();
                    lines.Add("iv " + Convert.ToBase64String(aes.IV));
                    byte[] plain = Encoding.UTF8.GetBytes(Join(content));
                    byte[] cipher;
                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    {
                        cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    }
                    content.Clear();
                    string text = Convert.ToBase64String(cipher);
                    for (int i = 0; i < text.Length; i += 76)
                        content.Add(text.Substring(i, Math.Min(76, text.Length - i)));
                }
                lines.Add("");
                lines.AddRange(content);
                lines.Insert(lines.IndexOf(""), "signature " + Convert.ToBase64String(Sign(lines, user, pass, salt)));
            }
            else
            {
                lines.Add("");
                lines.AddRange(content);
            }

            File.WriteAllText(filename, Join(lines), new UTF8Encoding(false));
            chart.Filename = filename;
            chart.Modified = false;
            chart.IsFileEncrypted = secure;
            chart.IsFileSigned = secure;
            chart.IsSignatureValid = secure;
        }

        /// <summary>
        /// Reads a chart file into the chart: its title and curves. Sets IsFileEncrypted,
        /// IsFileSigned and IsSignatureValid from the file; the chart takes the filename once the
        /// content could be read. What is wrong with the file (a changed file, a wrong user name
        /// or password, a line that cannot be read) comes back as errors; a file that cannot be
        /// opened, or that is no chart file, throws.
        /// </summary>
        public static List<string> read(ChartData chart, string filename, string user, string pass)
        {
            List<string> errors = new List<string>();
            string[] lines = File.ReadAllText(filename, Encoding.UTF8).Replace("\r\n", "\n").Split('\n');

            chart.IsFileEncrypted = false;
            chart.IsFileSigned = false;
            chart.IsSignatureValid = false;
            if (lines[0] != FORMAT_LINE)
                throw new FormatException("This is not a chart file, or not one of a version this program reads.");

            Dictionary<string, string> header = new Dictionary<string, string>();
            int index = 1;
            int signature_line = -1;
            for (; index < lines.Length && lines[index] != ""; index++)
            {
                int space = lines[index].IndexOf(' ');
                if (space < 0)
                {
                    errors.Add("Line " + (index + 1) + ": not a header line: " + lines[index]);
                    continue;
                }
                string name = lines[index].Substring(0, space);
                header[name] = lines[index].Substring(space + 1);
                if (name == "signature") signature_line = index;
            }
            index++;

            byte[] salt = null;
            if (header.ContainsKey("salt")) salt = FromBase64(header["salt"], "salt", errors);
            if (signature_line >= 0)
            {
                chart.IsFileSigned = true;
                byte[] signature = FromBase64(header["signature"], "signature", errors);
                if (signature != null && salt != null)
                {
                    List<string> signed_lines = new List<string>(lines);
                    signed_lines.RemoveAt(signature_line);
                    // The file ends with "\n", so the split gave an empty last item that Join
                    // must not end with a second "\n".
                    signed_lines.RemoveAt(signed_lines.Count - 1);
                    chart.IsSignatureValid = Equal(signature, Sign(signed_lines, user ?? "", pass ?? "", salt));
                }
                if (!chart.IsSignatureValid)
                    errors.Add("The signature does not match: the file was changed after it was saved, or it was saved with another user name or password.");
            }

            List<string> content = new List<string>();
            for (; index < lines.Length; index++)
            {
                if (lines[index] != "") content.Add(lines[index]);
            }

            string encrypted;
            header.TryGetValue("encrypted", out encrypted);
            if (encrypted == "yes")
            {
                chart.IsFileEncrypted = true;
                byte[] iv = header.ContainsKey("iv") ? FromBase64(header["iv"], "iv", errors) : null;
                string plain = null;
                if (salt != null && iv != null)
                {
                    try
                    {
                        byte[] cipher = Convert.FromBase64String(string.Join("", content));
                        using (Aes aes = Aes.Create())
                        {
                            aes.Key = DeriveKey(pass ?? "", salt);
                            aes.IV = iv;
                            using (ICryptoTransform decryptor = aes.CreateDecryptor())
                            {
                                plain = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                            }
                        }
                    }
                    catch (Exception e) when (e is CryptographicException || e is FormatException)
                    {
                        plain = null;
                    }
                }
                if (plain == null || !plain.StartsWith("title "))
                {
                    errors.Add("The file could not be decrypted: the password is wrong or the file was changed.");
                    return errors;
                }
                content = new List<string>(plain.Split('\n'));
                content.RemoveAll(line => line == "");
            }
            else if (encrypted != "no")
            {
                errors.Add("The header does not say whether the file is encrypted.");
                return errors;
            }

            string title = null;
            List<Curve> curves = new List<Curve>();
            for (int i = 0; i < content.Count; i++)
            {
                string line = content[i];
                string[] parts;
                try
                {
                    if (line.StartsWith("title "))
                    {
                        title = line.Substring(6);
                    }
                    else if (line.StartsWith("curve "))
                    {
                        parts = line.Split(new char[] { ' ' }, 5);
                        DeviceChannelType type;
                        if (parts.Length < 5 || !Enum.TryParse(parts[3], out type) || !Enum.IsDefined(typeof(DeviceChannelType), type))
                            throw new FormatException();
                        curves.Add(new Curve(parts[4], int.Parse(parts[1], CultureInfo.InvariantCulture), int.Parse(parts[2], CultureInfo.InvariantCulture), type));
                    }
                    else if (line.StartsWith("point ") && curves.Count > 0)
                    {
                        parts = line.Split(' ');
                        if (parts.Length != 3) throw new FormatException();
                        DateTime time = DateTime.ParseExact(parts[1], "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                        double value = double.Parse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture);
                        curves[curves.Count - 1].AddPoint(time, value);
                    }
                    else throw new FormatException();
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    errors.Add("Content line " + (i + 1) + " cannot be read: " + line);
                }
            }

            if (title != null) chart.Title = title;
            foreach (Curve curve in curves) chart.AddCurve(curve);
            chart.Filename = filename;
            chart.Modified = false;
            return errors;
        }

        private static string OneLine(string text)
        {
            return (text ?? "").Replace("\r", " ").Replace("\n", " ");
        }

        private static string Join(List<string> lines)
        {
            StringBuilder text = new StringBuilder();
            foreach (string line in lines) text.Append(line).Append('\n');
            return text.ToString();
        }

        private static byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return bytes;
        }

        private static byte[] DeriveKey(string secret, byte[] salt)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(secret, salt, ITERATIONS, HashAlgorithmName.SHA256))
            {
                return derive.GetBytes(32);
            }
        }

        private static byte[] Sign(List<string> lines, string user, string pass, byte[] salt)
        {
            using (HMACSHA256 hmac = new HMACSHA256(DeriveKey(user + "\n" + pass, salt)))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(Join(lines)));
            }
        }

        private static byte[] FromBase64(string text, string name, List<string> errors)
        {
            try
            {
                return Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                errors.Add("The " + name + " in the header cannot be read.");
                return null;
            }
        }

        private static bool Equal(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            int difference = 0;
            for (int i = 0; i < a.Length; i++) difference |= a[i] ^ b[i];
            return difference == 0;
        }
    }
}
