using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Keeps the constant definitions in one XML file, Constants.xml, in the constants folder:
    /// a Constant element a definition with its Name, Type, ValueType and Value. The file is read
    /// on Initialize and written again after each change.
    /// </summary>
    internal sealed class ConstantsRepository : IConstantsRepository
    {
        private const string FileName = "Constants.xml";
        private const string RootElement = "Constants";
        private const string ConstantElement = "Constant";
        private const string NameAttribute = "Name";
        private const string TypeAttribute = "Type";
        private const string ValueTypeAttribute = "ValueType";
        private const string ValueAttribute = "Value";

        private readonly string constantsFolderPath;
        private readonly ConstantDefinitions constantDefinitions = new ConstantDefinitions();

        public ConstantsRepository(string constantsFolderPath)
        {
            this.constantsFolderPath = constantsFolderPath;
        }

        /// <summary>
        /// The constants of the environment's default constants folder, for the repositories the
        /// containers make.
        /// </summary>
        public ConstantsRepository(PRIDETIX.SqlRace.Common.ISqlRaceEnvironmentInfoProvider environmentInfoProvider)
            : this(environmentInfoProvider.DefaultConstantsFolder)
        {
        }

        public IConstantDefinitions ConstantDefinitions => constantDefinitions;

        private string FilePath => Path.Combine(constantsFolderPath, FileName);

        public void Initialize()
        {
            // No file means no constants have been saved yet; the first Save creates it.
            if (!File.Exists(FilePath))
            {
                return;
            }

            var document = XDocument.Load(FilePath);
            // Goes through Add, so a name repeated in the file keeps its last definition. The
            // Select is lazy: a missing or unknown Type or ValueType makes Enum.Parse throw, and
            // the definitions read before that one stay added.
            constantDefinitions.AddRange(document.Root.Elements(ConstantElement).Select(e => new ConstantDefinition(
                (string)e.Attribute(NameAttribute),
                Enum.Parse<ConstantType>((string)e.Attribute(TypeAttribute)),
                (string)e.Attribute(ValueAttribute),
                Enum.Parse<ConstantValueType>((string)e.Attribute(ValueTypeAttribute)))));
        }

        public void Add(IConstantDefinition constantDef)
        {
            constantDefinitions.Add(constantDef);
            Save();
        }

        public void Add(IReadOnlyList<IConstantDefinition> constantDefs)
        {
            // One save for the whole list, not one for each definition.
            constantDefinitions.AddRange(constantDefs);
            Save();
        }

        public void Remove(string name)
        {
            // The file is written only when a definition was actually removed, so removing an
            // unknown name leaves it untouched.
            if (constantDefinitions.Remove(name))
            {
                Save();
            }
        }

        private void Save()
        {
            // CreateDirectory does nothing when the folder exists; it lets the first save go to a
            // folder not yet made.
            Directory.CreateDirectory(constantsFolderPath);
            // The whole file is rewritten from the held definitions. A null Value is written as an
            // empty string, so it reads back as empty, not null.
            new XDocument(new XElement(RootElement, constantDefinitions.Values.Select(d => new XElement(ConstantElement,
                new XAttribute(NameAttribute, d.Name),
                new XAttribute(TypeAttribute, d.Type),
                new XAttribute(ValueTypeAttribute, d.ValueType),
                new XAttribute(ValueAttribute, d.Value ?? string.Empty))))).Save(FilePath);
        }
    }
}
