/*
 * Stand-in for the FluentCommandLineParser library (namespaces Fclp and Fclp.Internals), which no
 * package registry here serves. It holds only the members XmlToHtmlReader calls and parses the
 * argument array for real: "-i value" or "--input value", a bool option given alone is true, each
 * value is converted to its option's type, a missing required option or a value that does not
 * convert is an error, an absent option with a default gets it through its callback, and "-?" or
 * "--help" hands the option list to the help callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fclp.Internals;

namespace Fclp
{
    public interface ICommandLineParserResult
    {
        bool HelpCalled { get; }
        bool HasErrors { get; }
    }

    public class FluentCommandLineParser
    {
        readonly List<CommandLineOption> _options = new List<CommandLineOption>();

        public bool IsCaseSensitive { get; set; } = true;

        public HelpOption HelpOption { get; } = new HelpOption();

        public IEnumerable<CommandLineOption> Options
        {
            get { return _options; }
        }

        public CommandLineOption<T> Setup<T>(char shortName, string longName)
        {
            return Add(new CommandLineOption<T>(shortName.ToString(), longName));
        }

        public CommandLineOption<T> Setup<T>(string longName)
        {
            return Add(new CommandLineOption<T>(longName));
        }

        public HelpOption SetupHelp(params string[] names)
        {
            HelpOption.Names = names;
            return HelpOption;
        }

        public ICommandLineParserResult Parse(string[] args)
        {
            var result = new ParserResult();
            if (args.Any(a => Matches(a, HelpOption.Names)))
            {
                result.HelpCalled = true;
                HelpOption.ShowHelp(_options);
                return result;
            }

            var given = new HashSet<CommandLineOption>();
            for (var i = 0; i < args.Length; i++)
            {
                // Words that name no option, such as an unknown option, are passed over.
                var option = Find(args[i]);
                if (option == null) continue;
                given.Add(option);

                // The next word is the value unless it names an option itself, so a negative
                // number can be a value; a bool option takes it only when it reads as a bool.
                string value = null;
                if (i + 1 < args.Length && Find(args[i + 1]) == null && option.Takes(args[i + 1]))
                    value = args[++i];
                if (!option.Bind(value)) result.HasErrors = true;
            }

            foreach (var option in _options.Except(given))
            {
                if (option.IsRequired) result.HasErrors = true;
                else option.BindDefault();
            }
            return result;
        }

        CommandLineOption<T> Add<T>(CommandLineOption<T> option)
        {
            _options.Add(option);
            return option;
        }

        CommandLineOption Find(string arg)
        {
            return _options.FirstOrDefault(o => Matches(arg, o.Names));
        }

        /// <summary>
        /// True when arg is one of names after one or two leading dashes.
        /// </summary>
        bool Matches(string arg, IEnumerable<string> names)
        {
            if (arg.Length < 2 || arg[0] != '-') return false;
            var name = arg.Substring(arg[1] == '-' ? 2 : 1);
            var comparison = IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return names.Any(n => string.Equals(n, name, comparison));
        }

        class ParserResult : ICommandLineParserResult
        {
            public bool HelpCalled { get; set; }
            public bool HasErrors { get; set; }
        }
    }
}

namespace Fclp.Internals
{
    public abstract class CommandLineOption
    {
        protected CommandLineOption(params string[] names)
        {
            Names = names;
        }

        public string[] Names { get; }
        public string Description { get; protected set; }
        internal bool IsRequired { get; set; }

        internal abstract bool Takes(string value);
        internal abstract bool Bind(string value);
        internal abstract void BindDefault();
    }

    public class CommandLineOption<T> : CommandLineOption
    {
        Action<T> _callback;
        bool _hasDefault;
        T _default;

        internal CommandLineOption(params string[] names) : base(names)
        {
        }

        public CommandLineOption<T> Callback(Action<T> callback)
        {
            _callback = callback;
            return this;
        }

        public CommandLineOption<T> WithDescription(string description)
        {
            Description = description;
            return this;
        }

        public CommandLineOption<T> Required()
        {
            IsRequired = true;
            return this;
        }

        public CommandLineOption<T> SetDefault(T value)
        {
            _hasDefault = true;
            _default = value;
            return this;
        }

        internal override bool Takes(string value)
        {
            return typeof(T) != typeof(bool) || bool.TryParse(value, out _);
        }

        internal override bool Bind(string value)
        {
            if (value == null && typeof(T) == typeof(bool)) value = bool.TrueString;
            if (value == null) return false;
            T converted;
            try
            {
                converted = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return false;
            }
            _callback?.Invoke(converted);
            return true;
        }

        internal override void BindDefault()
        {
            if (_hasDefault) _callback?.Invoke(_default);
        }
    }

    public class HelpOption
    {
        Action<string> _callback;

        internal string[] Names { get; set; } = new string[0];

        public HelpOption Callback(Action<string> callback)
        {
            _callback = callback;
            return this;
        }

        /// <summary>
        /// Hands the callback one line per option: its names, then its description.
        /// </summary>
        public void ShowHelp(IEnumerable<CommandLineOption> options)
        {
            var lines = options.Select(o => "\t" + string.Join(", ", o.Names.Select(n => (n.Length == 1 ? "-" : "--") + n)) + "\t" + o.Description);
            _callback?.Invoke(string.Join(Environment.NewLine, lines));
        }
    }
}
