/*
 * Dialog line whose message expands {name} placeholders from a static table of value functions
 * bound through BindParam.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace MIVEFEN.F260.Dialog
{
    public class ParametrizedDialogLine : DialogLine
    {
        protected const string token_regex = @"\{([^}]*)\}";

        static Dictionary<string, Func<string>> parameters =
    new Dictionary<string, Func<string>>();
        public static void BindParam(string key, Func<string> v)
        {
            parameters[key] = v;
        }

        private ParametrizedDialogLine() : base(new string[0]) { }

        public ParametrizedDialogLine(string line, char separator = '\t') : this(line.Split(separator)) { }

        public ParametrizedDialogLine(params string[] tokens) : base(tokens)
        {
        }

        /// <summary>
        /// Evaluated on each read, so the values reflect the moment of display. Example: with
        /// player bound to () =&gt; "Sam", "Hi {player}, {x}" becomes "Hi Sam, {x}". Unbound names
        /// stay as written, and every copy of a bound name is replaced.
        /// </summary>
        public override string message
        {
            get
            {
                var matches = Regex.Matches(base.message, token_regex);

                string expand = base.message;
                foreach (Match match in matches)
                {
                    if (parameters.ContainsKey(match.Groups[1].Value))
                    {
                        expand = expand.Replace("{" + match.Groups[1].Value + "}", parameters[match.Groups[1].Value]());
                    }
                }

                return expand;
            }
        }
    }
}
