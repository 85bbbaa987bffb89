// Stand-in for NDesk.Options, which no registry serves: each call is handed on to Mono.Options.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace NDesk.Options
{
    /// <summary>
    /// Unlike the NDesk class, which is a keyed collection of Option objects, this offers only
    /// these five members.
    /// </summary>
    public class OptionSet : IEnumerable
    {
        private Mono.Options.OptionSet options = new Mono.Options.OptionSet();

        public OptionSet Add(string _prototype, string _description, Action<string> _action)
        {
            options.Add(_prototype, _description, _action);
            return this;
        }

        public OptionSet Add<T>(string _prototype, string _description, Action<T> _action)
        {
            options.Add<T>(_prototype, _description, _action);
            return this;
        }

        public List<string> Parse(IEnumerable<string> _arguments)
        {
            return options.Parse(_arguments);
        }

        public void WriteOptionDescriptions(TextWriter _output)
        {
            options.WriteOptionDescriptions(_output);
        }

        public IEnumerator GetEnumerator()
        {
            return options.GetEnumerator();
        }
    }
}
