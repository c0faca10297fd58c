/*
 * Loads a plain-text settings file of key = value lines into a case-insensitive lookup and serves
 * values with defaults. ReadConfig must run before GetSetting can return anything but defaults; a
 * missing file raises ConfigNotFoundException instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SABnzbdMonitor
{
    public class Config
    {
        Dictionary<string, string> _Settings = new Dictionary<string, string>();

        public Config() 
        { 
        }

        public void ReadConfig(string configFile)
        {
            if (File.Exists(configFile))
            {
                // The line "  Poll.Interval = 5000 " yields key "Poll.Interval" and value "5000 "
                // with its trailing space; lines without '=' don't match and are skipped.
                Regex oParamRegex = new Regex(@"^\s*(?<setting>[\w\.]*)\s*=\s*(?<value>.*)$", RegexOptions.IgnoreCase);
                StreamReader reader;
                string line;

                reader = File.OpenText(configFile);

                line = reader.ReadLine();
                while (line != null)
                {
                    Match match = oParamRegex.Match(line);
                    
                    if (match.Length > 0)
                    {
                        // Keys are stored lowercased, and a repeated key keeps the last value in
                        // the file.
                        if (_Settings.ContainsKey(match.Groups["setting"].Value.ToLower()))
                            _Settings[match.Groups["setting"].Value.ToLower()] = match.Groups["value"].Value;
                        else
                            _Settings.Add(match.Groups["setting"].Value.ToLower(), match.Groups["value"].Value);
                    }
                    line = reader.ReadLine();
                }
                reader.Close();
            }
            else
            {
                throw new ConfigNotFoundException(configFile);
            }

        }

        public string GetSetting(string Setting)
        {
            return GetSetting(Setting, "");
        }

        public string GetSetting(string Setting, string DefaultValue)
        {
            // Lowercasing here matches the keys stored by ReadConfig, so "PollInterval" finds
            // "pollinterval".
            if (_Settings.ContainsKey(Setting.ToLower()))
                return _Settings[Setting.ToLower()];
            else
                return DefaultValue;
        }
    }

    public class ConfigNotFoundException : ApplicationException
    {
        public ConfigNotFoundException() : base()
        {
        }

        /// <summary>
        /// The missing path becomes the exception message.
        /// </summary>
        public ConfigNotFoundException(string Filename) : base(Filename)
        {
        }
    }
}
