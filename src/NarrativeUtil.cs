/*
 * Turns Ink dialogue into localization keys and text. GetLocalizedNarrativeData scans .ink files
 * and writes a text listing of localization IDs with their text, flags repeats, and reports a word
 * count. GetCleanText normalizes escapes, typographic punctuation and whitespace. GetLocIDForText
 * uses it to build a stable ID from a speaker and a line. GetLocalizedText extracts the single
 * quoted or bracketed segment of a runtime line and looks it up by that same ID, so the export and
 * the runtime lookup agree.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Globalization;

public static class NarrativeUtil
{
    public static string GetLocalizedNarrativeData(FileInfo[] fileInfos)
    {
        Dictionary<string, List<string>> narrativeLines = new Dictionary<string, List<string>>();
        // The IDs seen so far across all files, so a line repeated in a later file is also flagged
        // as a duplicate.
        HashSet<string> existingLocIDs = new HashSet<string>();

        string DUPE_HEADER = "* DUPE *";

        int wordCount = 0;
        foreach (var info in fileInfos)
        {
            // Only process ink files.
            if (info.Name.EndsWith(".ink") == false)
            {
                continue;
            }

            List<string> currentLines = new List<string>();
            // Each file's block opens with an asterisk header naming the file; the output loop
            // below frames any line starting with an asterisk.
            currentLines.Add("* " + info.Name);
            // Each chunk will have a SPACE between

            using var reader = new StreamReader(info.FullName);

            string line = string.Empty;
            while ((line = reader.ReadLine()) != null)
            {
                // After trimming, lines starting with #, //, -, =, ~, EXTERNAL or INCLUDE are left
                // out, as are lines with no ASCII letters at all.
                line = line.Trim();

                // Lines that start with the following formatting characters are placeholders that should be ignored...
                if (Regex.IsMatch(line, @"^(#|//|-|=|~|EXTERNAL|INCLUDE)"))
                {
                    // Formats...
                }
                else
                {
                    string actuallyText = Regex.Replace(line, "[^A-Za-z]", string.Empty);
                    if (actuallyText.Length == 0)
                    {
                        continue; // just skip empty lines.
                    }

                    bool isChoice = false;

                    // Looking for the style: * <TEXT> for choices. 
                    Match choiceMatch = Regex.Match(line, @"^\*\s*\[?(.*?)\]?$");
                    // A choice written as "* [Go north]" yields "Go north", and "<text>" is
                    // unwrapped the same way. Choices are kept even without a speaker.
                    if (choiceMatch.Success)
                    {
                        line = choiceMatch.Groups[1].Captures[0].Value.Trim(); // Get the text.
                        isChoice = true;
                    }

                    choiceMatch = Regex.Match(line, @"^<(.*)>$");
                    if (choiceMatch.Success)
                    {
                        line = choiceMatch.Groups[1].Captures[0].Value.Trim(); // Get the text.
                        isChoice = true;
                    }

                    string[] dataParts = line.Split(':');
                    // Plain dialogue must be exactly "speaker: text". Zero colons or more than one
                    // means the line is skipped.
                    if (!isChoice && dataParts.Length != 2)
                    {
                        continue;
                    }

                    string speaker = string.Empty;
                    string text = string.Empty;
                    speaker = dataParts.Length == 2 ? dataParts[0] ?? string.Empty : string.Empty;
                    // For a choice without exactly one colon, the speaker is empty and only the
                    // part before any first colon becomes the text.
                    text = dataParts.Length == 2 ? dataParts[1] ?? string.Empty : dataParts[0] ?? string.Empty;

                    text = GetCleanText(text, true);

                    string locID = GetLocIDForText(speaker, text);

                    if (existingLocIDs.Contains(locID))
                    {
                        // A repeat is kept but prefixed with the dupe marker, so the output loop
                        // frames it in rows of asterisks. Repeats are left out of the word count.
                        currentLines.Add(string.Format("{0} {1},\"{2}\"", DUPE_HEADER, locID, text));
                    }
                    else
                    {
                        existingLocIDs.Add(locID);
                        currentLines.Add(string.Format("{0},\"{1}\"", locID, text));

                        // The word count is the number of space-separated pieces of each first
                        // occurrence, so double spaces add empty pieces.
                        wordCount += text.Split(new char[] { ' ' }).Length;
                    }
                }

            }

            narrativeLines[info.Name] = currentLines;
        }

        var fileStr = new StringBuilder();
        fileStr.AppendLine();
        fileStr.Append("* Word Count: " + wordCount);
        fileStr.AppendLine();
        fileStr.AppendLine();

        foreach (KeyValuePair<string, List<string>> chunk in narrativeLines)
        {
            foreach (string line in chunk.Value)
            {
                if (line.StartsWith(DUPE_HEADER))
                {
                    fileStr.Append("********");
                    fileStr.AppendLine();
                    fileStr.Append(line);
                    fileStr.AppendLine();
                    fileStr.Append("********");
                    fileStr.AppendLine();
                }
                else if (line.StartsWith("*"))
                {
                    fileStr.Append("*");
                    fileStr.AppendLine();
                    fileStr.Append(line);
                    fileStr.AppendLine();
                    fileStr.Append("*");
                    fileStr.AppendLine();
                }
                else
                {
                    fileStr.Append(line);
                    fileStr.AppendLine();
                }
            }
            fileStr.AppendLine();
            fileStr.AppendLine();
        }

        return fileStr.ToString();
    }

    public static string GetCleanText(string text, bool removeQuotes = false)
    {
        text = Regex.Replace(text, @"\\[uU]([a-fA-F0-9]{4})", m =>
          {
              return ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString();
          });

        // Curly double quotes, curly apostrophes and the ellipsis character become ASCII.
        // Newlines, carriage returns and tabs are then removed, not replaced with spaces.
        text = Regex.Replace(text, "[“”]", "\"");
        text = Regex.Replace(text, "[’]", "'");
        text = Regex.Replace(text, "[…]", "...");
        text = Regex.Replace(text, @"[\n\r\t]", string.Empty);
        if (removeQuotes)
        {
            text = text.Replace(@"""", string.Empty);
        }

        return text.Trim();
    }

    public static string GetLocalizedText(string speaker, string text)
    {
        text = GetCleanText(text);

        // Quoted segments are searched first; angle-bracket segments are used only when no quoted
        // one exists. With no segment at all, the cleaned text passes through unchanged apart from
        // stripping quotes and brackets.
        var remixValues = Regex.Matches(text, "\"([^\"]*)\"").Cast<Match>().Select(m => m.ToString()).ToList();
        if (remixValues.Any() == false)
        {
            remixValues = Regex.Matches(text, "<([^<>]*)>").Cast<Match>().Select(m => m.ToString()).ToList();
        }

        // More than one segment returns an error message as the text itself instead of throwing.
        if (remixValues.Count() > 1)
        {
            string error = @"Narrative exception: more than 1 piece of dialog found in a single line near ""{0}""";
            return string.Format(error, text);
        }
        else
        {
            if (remixValues.Count() == 1)
            {
                string remixValue = remixValues.First();

                // The segment still carries its quotes or brackets, but GetLocIDForText strips
                // both, so the ID matches the one the export built from the bare text.
                string locID = GetLocIDForText(speaker, remixValue);
                var localizedText = Language.Get(locID);
                // A lookup that returns an empty string or the ID itself counts as a miss, and the
                // raw segment is shown. For Bob: "Hi there" with no translation, the result is Hi
                // there.
                if (localizedText != string.Empty && localizedText != locID)
                {
                    text = localizedText;
                }
                else
                {
                    text = remixValue;
                }
            }
        }

        text = text.Replace(@"""", string.Empty);
        text = text.Replace("<", string.Empty);
        text = text.Replace(">", string.Empty);

        return text;
    }

    public static string GetLocIDForText(string speaker, string text)
    {
        text = GetCleanText(text, true);
        text = text.Replace("<", string.Empty);
        text = text.Replace(">", string.Empty);

        text = text.Trim();

        // At most the first 32 characters form the readable part of the ID; the hash of the full
        // text tells lines with the same opening apart.
        int characterLength = text.Length <= 32 ? text.Length : 32;
        string firstPhrase = text.Substring(0, characterLength);

        // Replace spaces with underscores.
        firstPhrase = firstPhrase.Replace(" ", "_");

        // The md5 hash is to guarantee uniqueness.
        string md5 = CreateMD5(text);
        md5 = md5.Substring(0, 8);

        // Example: speaker "Bob" and text "Hello there" give "!!NAR_BOB_Hello_there_" plus 8 hex
        // digits. The filter below drops the "!!", runs of underscores collapse to one, and then
        // "!!" is added back and everything is uppercased, giving !!NAR_BOB_HELLO_THERE_ followed
        // by the 8 digits.
        string locID = GetLocIDForCharacterName(speaker) + "_" + firstPhrase + "_" + md5;

        Regex rgx = new Regex("[^a-zA-Z0-9 _]"); // Allowed characters for LOC ID.
        locID = rgx.Replace(locID, string.Empty);

        // Removing duplicate underscores. 
        locID = Regex.Replace(locID, @"(_)\1+", "$1");

        return "!!" + locID.ToUpper();
    }

    public static string GetLocIDForCharacterName(string speaker)
    {
        string locID = "!!NAR_" + speaker;
        return locID.ToUpper();
    }

    private static string CreateMD5(string input)
    {
        // Use input string to calculate MD5 hash
        using (MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            // The digest is taken over the ASCII bytes of the text and written as 32 uppercase hex
            // digits; callers keep only the first 8.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
