using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// A minimal PDF text reader: finds the page content streams of a PDF file (uncompressed or Flate-compressed),
    /// and collects the text their Tj, TJ, ' and " operators show, with line breaks where the text moves to a new line.
    /// Text of fonts with two-byte encodings is not decoded.
    /// </summary>
    internal static class PdfTextReader
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly Regex StreamKeyword = new Regex(@"stream\r?\n", RegexOptions.Compiled);
        private static readonly Regex DirectLength = new Regex(@"/Length\s+(\d+)(?!\s+\d+\s+R)", RegexOptions.Compiled);
        private static readonly Regex NotTextStream = new Regex(@"/Subtype\s*/(Image|Type1C|CIDFontType0C|OpenType)|/Type\s*/(XRef|ObjStm|Metadata|EmbeddedFile)|/Length[123]\b", RegexOptions.Compiled | RegexOptions.Singleline);
        private static readonly Regex Filters = new Regex(@"/Filter\s*(\[[^\]]*\]|/\w+)", RegexOptions.Compiled);

        /// <summary>
        /// Reads the text of a PDF file.
        /// </summary>
        /// <param name="path">The PDF file.</param>
        /// <returns>The text, one line per line of text found.</returns>
        /// <exception cref="InvalidDataException">The file is not a PDF file.</exception>
        public static string ExtractText(string path)
        {
            return ExtractText(File.ReadAllBytes(path));
        }

        /// <summary>
        /// Reads the text of the bytes of a PDF file.
        /// </summary>
        /// <param name="pdf">The content of the PDF file.</param>
        /// <returns>The text, one line per line of text found.</returns>
        /// <exception cref="InvalidDataException">The content is not a PDF file.</exception>
        public static string ExtractText(byte[] pdf)
        {
            string file = Latin1.GetString(pdf);
            if (!file.StartsWith("%PDF-", StringComparison.Ordinal))
            {
                throw new InvalidDataException("The file is not a PDF file.");
            }

            var text = new StringBuilder();
            foreach (Match match in StreamKeyword.Matches(file))
            {
                if (match.Index > 0 && char.IsLetter(file[match.Index - 1]))
                {
                    continue; // "endstream" followed by a line break
                }

                int dictionaryStart = file.LastIndexOf(" obj", match.Index, StringComparison.Ordinal);
                string dictionary = dictionaryStart < 0 ? string.Empty : file.Substring(dictionaryStart, match.Index - dictionaryStart);
                if (NotTextStream.IsMatch(dictionary))
                {
                    continue;
                }

                byte[] data = StreamData(pdf, file, match.Index + match.Length, dictionary);
                byte[] content = Decode(data, dictionary);
                if (content == null)
                {
                    continue;
                }

                string pageText = ReadContent(content);
                if (pageText.Length > 0)
                {
                    if (text.Length > 0)
                    {
                        text.Append('\n');
                    }

                    text.Append(pageText.TrimEnd('\n'));
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Gets the raw bytes of a stream, by its direct /Length or up to "endstream".
        /// </summary>
        private static byte[] StreamData(byte[] pdf, string file, int start, string dictionary)
        {
            int length = -1;
            Match lengthMatch = DirectLength.Match(dictionary);
            if (lengthMatch.Success)
            {
                length = int.Parse(lengthMatch.Groups[1].Value, CultureInfo.InvariantCulture);
                if (start + length > pdf.Length || file.IndexOf("endstream", start + length, StringComparison.Ordinal) < 0)
                {
                    length = -1;
                }
            }

            if (length < 0)
            {
                int end = file.IndexOf("endstream", start, StringComparison.Ordinal);
                if (end < 0)
                {
                    end = pdf.Length;
                }

                while (end > start && (pdf[end - 1] == '\n' || pdf[end - 1] == '\r'))
                {
                    end--;
                }

                length = end - start;
            }

            var data = new byte[length];
            Array.Copy(pdf, start, data, 0, length);
            return data;
        }

        /// <summary>
        /// Decodes a stream: as is without a filter, inflated with /FlateDecode; null for any other filter.
        /// </summary>
        private static byte[] Decode(byte[] data, string dictionary)
        {
            Match filter = Filters.Match(dictionary);
            if (!filter.Success)
            {
                return data;
            }

            string names = filter.Groups[1].Value.Trim('[', ']', ' ');
            if (names != "/FlateDecode" && names != "/Fl")
            {
                return null;
            }

            if (data.Length < 2)
            {
                return null;
            }

            try
            {
                // Skip the 2-byte zlib header; DeflateStream reads the raw deflate data after it.
                using (var input = new MemoryStream(data, 2, data.Length - 2))
                using (var inflater = new DeflateStream(input, CompressionMode.Decompress))
                using (var output = new MemoryStream())
                {
                    inflater.CopyTo(output);
                    return output.ToArray();
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the text shown by a content stream.
        /// </summary>
        private static string ReadContent(byte[] content)
        {
            var text = new StringBuilder();
            var operands = new List<object>();
            List<object> array = null;
            double lastMatrixY = double.NaN;
            int position = 0;

            while (position < content.Length)
            {
                byte current = content[position];
                if (IsWhiteSpace(current))
                {
                    position++;
                }
                else if (current == '%')
                {
                    while (position < content.Length && content[position] != '\n' && content[position] != '\r')
                    {
                        position++;
                    }
                }
                else if (current == '(')
                {
                    (array ?? operands).Add(ReadLiteralString(content, ref position));
                }
                else if (current == '<' && position + 1 < content.Length && content[position + 1] == '<')
                {
                    position += 2;
                }
                else if (current == '>' && position + 1 < content.Length && content[position + 1] == '>')
                {
                    position += 2;
                }
                else if (current == '<')
                {
                    (array ?? operands).Add(ReadHexString(content, ref position));
                }
                else if (current == '[')
                {
                    array = new List<object>();
                    position++;
                }
                else if (current == ']')
                {
                    operands.Add(array ?? new List<object>());
                    array = null;
                    position++;
                }
                else if (current == '/')
                {
                    position++;
                    ReadToken(content, ref position);
                    (array ?? operands).Add(null);
                }
                else
                {
                    string token = ReadToken(content, ref position);
                    if (token.Length == 0)
                    {
                        position++;
                        continue;
                    }

                    double number;
                    if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        (array ?? operands).Add(number);
                        continue;
                    }

                    ApplyOperator(token, operands, text, ref lastMatrixY);
                    if (token == "ID")
                    {
                        SkipInlineImage(content, ref position);
                    }

                    operands.Clear();
                    array = null;
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Applies a text operator to the text read so far.
        /// </summary>
        private static void ApplyOperator(string op, List<object> operands, StringBuilder text, ref double lastMatrixY)
        {
            switch (op)
            {
                case "Tj":
                    AppendString(text, operands.Count > 0 ? operands[operands.Count - 1] as string : null);
                    break;
                case "'":
                case "\"":
                    NewLine(text);
                    AppendString(text, operands.Count > 0 ? operands[operands.Count - 1] as string : null);
                    break;
                case "TJ":
                    var items = operands.Count > 0 ? operands[operands.Count - 1] as List<object> : null;
                    if (items != null)
                    {
                        foreach (object item in items)
                        {
                            if (item is string)
                            {
                                AppendString(text, (string)item);
                            }
                            else if (item is double && (double)item < -250 && text.Length > 0 && text[text.Length - 1] != ' ' && text[text.Length - 1] != '\n')
                            {
                                text.Append(' ');
                            }
                        }
                    }

                    break;
                case "T*":
                case "ET":
                    NewLine(text);
                    break;
                case "Td":
                case "TD":
                    if (operands.Count >= 2 && operands[1] is double && (double)operands[1] != 0)
                    {
                        NewLine(text);
                    }
                    else if (operands.Count >= 1 && operands[0] is double && (double)operands[0] > 0 && text.Length > 0 && text[text.Length - 1] != ' ' && text[text.Length - 1] != '\n')
                    {
                        text.Append(' ');
                    }

                    break;
                case "Tm":
                    if (operands.Count >= 6 && operands[5] is double)
                    {
                        double y = (double)operands[5];
                        if (!double.IsNaN(lastMatrixY) && y != lastMatrixY)
                        {
                            NewLine(text);
                        }

                        lastMatrixY = y;
                    }

                    break;
            }
        }

        /// <summary>
        /// Appends a shown string.
        /// </summary>
        private static void AppendString(StringBuilder text, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                text.Append(value);
            }
        }

        /// <summary>
        /// Ends the current line, if it holds text.
        /// </summary>
        private static void NewLine(StringBuilder text)
        {
            if (text.Length > 0 && text[text.Length - 1] != '\n')
            {
                text.Append('\n');
            }
        }

        /// <summary>
        /// Reads a literal string "( ... )" with its escapes and nested parentheses.
        /// </summary>
        private static string ReadLiteralString(byte[] content, ref int position)
        {
            var bytes = new List<byte>();
            int depth = 0;
            position++;
            while (position < content.Length)
            {
                byte current = content[position++];
                if (current == '\\' && position < content.Length)
                {
                    byte escaped = content[position++];
                    switch (escaped)
                    {
                        case (byte)'n': bytes.Add((byte)'\n'); break;
                        case (byte)'r': bytes.Add((byte)'\r'); break;
                        case (byte)'t': bytes.Add((byte)'\t'); break;
                        case (byte)'b': bytes.Add(8); break;
                        case (byte)'f': bytes.Add(12); break;
                        case (byte)'\r':
                            if (position < content.Length && content[position] == '\n')
                            {
                                position++;
                            }

                            break;
                        case (byte)'\n':
                            break;
                        default:
                            if (escaped >= '0' && escaped <= '7')
                            {
                                int value = escaped - '0';
                                for (int digits = 1; digits < 3 && position < content.Length && content[position] >= '0' && content[position] <= '7'; digits++)
                                {
                                    value = (value * 8) + (content[position++] - '0');
                                }

                                bytes.Add((byte)value);
                            }
                            else
                            {
                                bytes.Add(escaped);
                            }

                            break;
                    }
                }
                else if (current == '(')
                {
                    depth++;
                    bytes.Add(current);
                }
                else if (current == ')')
                {
                    if (depth == 0)
                    {
                        break;
                    }

                    depth--;
                    bytes.Add(current);
                }
                else
                {
                    bytes.Add(current);
                }
            }

            return DecodeString(bytes.ToArray());
        }

        /// <summary>
        /// Reads a hexadecimal string "&lt; ... &gt;".
        /// </summary>
        private static string ReadHexString(byte[] content, ref int position)
        {
            var digits = new StringBuilder();
            position++;
            while (position < content.Length && content[position] != '>')
            {
                if (Uri.IsHexDigit((char)content[position]))
                {
                    digits.Append((char)content[position]);
                }

                position++;
            }

            position++;
            if (digits.Length % 2 == 1)
            {
                digits.Append('0');
            }

            var bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(digits.ToString(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return DecodeString(bytes);
        }

        /// <summary>
        /// Decodes the bytes of a string: UTF-16 with a byte order mark, else one byte per character.
        /// </summary>
        private static string DecodeString(byte[] bytes)
        {
            if (bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF)
            {
                return Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
            }

            return Latin1.GetString(bytes);
        }

        /// <summary>
        /// Reads a regular token (operator, number or name).
        /// </summary>
        private static string ReadToken(byte[] content, ref int position)
        {
            int start = position;
            while (position < content.Length && !IsWhiteSpace(content[position]) && !IsDelimiter(content[position]))
            {
                position++;
            }

            return Latin1.GetString(content, start, position - start);
        }

        /// <summary>
        /// Skips the data of an inline image (after ID, up to EI).
        /// </summary>
        private static void SkipInlineImage(byte[] content, ref int position)
        {
            while (position + 2 < content.Length)
            {
                if (content[position] == 'E' && content[position + 1] == 'I' && IsWhiteSpace(content[position - 1]) && (IsWhiteSpace(content[position + 2])))
                {
                    position += 2;
                    return;
                }

                position++;
            }

            position = content.Length;
        }

        private static bool IsWhiteSpace(byte value)
        {
            return value == ' ' || value == '\n' || value == '\r' || value == '\t' || value == '\f' || value == 0;
        }

        private static bool IsDelimiter(byte value)
        {
            return value == '(' || value == ')' || value == '<' || value == '>' || value == '[' || value == ']' || value == '{' || value == '}' || value == '/' || value == '%';
        }
    }
}
