using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// One screen section, with its rows, its cloned copies and the roles allowed to see it.
    /// </summary>
    public class SectionUIDefinition
    {
        /// <summary>
        /// Lists start empty, so the copy constructor below can append to them.
        /// </summary>
        public SectionUIDefinition()
        {
            this.Objects = new List<RowUI>();
            this.ListClonedSection = new List<CloneSection>();
            this.ListRolesVisibility = new List<long>();
        }

        /// <summary>
        /// Deep copy: rows, cloned sections (recursively) and role ids are all copied, so edits to
        /// the copy never reach the source.
        /// </summary>
        public SectionUIDefinition(SectionUIDefinition item)
            : this()
        {
            this.Key = item.Key;
            this.Name = item.Name;
            this.BackgroundColor = item.BackgroundColor;
            this.CanCloneSection = item.CanCloneSection;
            // A null PrimaryObject in the source becomes an empty one, so the copy never holds
            // null here.
            this.PrimaryObjectSectionName = new PrimaryObject(item.PrimaryObjectSectionName ?? new PrimaryObject());
            this.WithExpandable = item.WithExpandable;
            this.TextColor = item.TextColor;
            this.HideTitle = item.HideTitle;

            foreach (RowUI r in item.Objects)
            {
                this.Objects.Add(new RowUI(r));
            }

            List<CloneSection> list = new List<CloneSection>();
            foreach (CloneSection cs in item.ListClonedSection)
            {
                // Each clone's section is copied recursively. A deeply nested clone chain costs
                // one level of recursion per level of nesting.
                list.Add(new CloneSection(cs.Id, cs.Description, new SectionUIDefinition(cs.Item)));
            }

            this.ListClonedSection = list;

            foreach (long id in item.ListRolesVisibility)
            {
                this.ListRolesVisibility.Add(id);
            }
        }

        /// <summary>
        /// Keeps every list argument by reference; null arguments replace the empty defaults.
        /// </summary>
        public SectionUIDefinition(string name, string backgroundColor, string textColor, List<RowUI> objects, bool canCloneSection,
            PrimaryObject primaryObjectSectionName, List<CloneSection> listClonedSection, string key, bool withExpandable, bool hideTitle,
            List<long> listRolesVisibility)
            : this()
        {
            this.Name = name;
            this.BackgroundColor = backgroundColor;
            this.TextColor = textColor;
            this.Objects = objects;
            this.CanCloneSection = canCloneSection;
            this.PrimaryObjectSectionName = primaryObjectSectionName;
            this.ListClonedSection = listClonedSection;
            this.Key = key;
            this.WithExpandable = withExpandable;
            this.HideTitle = hideTitle;
            this.ListRolesVisibility = listRolesVisibility;
        }

        /// <summary>
        /// Se l'expandable è attivo, questo valore ha effetto
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Colore di background
        /// </summary>
        public string BackgroundColor { get; set; }

        /// <summary>
        /// Colore del testo
        /// </summary>
        public string TextColor { get; set; }

        /// <summary>
        /// Oggetto sezione di definizione.
        /// Costituita da n righe da 1 a 4 colonne.
        /// </summary>
        public List<RowUI> Objects { get; set; }

        /// <summary>
        /// Se true esiste il button che crea una copia della section
        /// </summary>
        public bool CanCloneSection { get; set; }

        /// <summary>
        /// Oggetto che serve per comporre questo valore
        /// name = "Group " + value_associato_a_questo_name
        /// </summary>
        public PrimaryObject PrimaryObjectSectionName { get; set; }

        /// <summary>
        /// Copies of this section made at run time; each one holds a full SectionUIDefinition.
        /// </summary>
        public List<CloneSection> ListClonedSection { get; set; }

        /// <summary>
        /// Chiave da utilizzare per scambio messaggi con il Bus
        /// E' la chiave che contiene il posizionamento della Section clonata.
        /// Se si vuole stabilire tra quante Sezioni va la section.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// When true, the section can be expanded and its Name is shown.
        /// </summary>
        public bool WithExpandable { get; set; }

        /// <summary>
        /// Se vero nasconde il primo button con il nome della section.
        /// Utile nel caso vogliamo far vedere le section senza il primo button.
        /// Fondamentalmente il navigator mostrerà soltanto la lista delle cloned section.
        /// </summary>
        public bool HideTitle { get; set; }

        /// <summary>
        /// Lista degli id dei ruoli che possono vedere la singola sezione
        /// </summary>
        public List<long> ListRolesVisibility { get; set; }
    }

    /// <summary>
    /// Lista delle sezioni del viewer per un certo widgetApp
    /// </summary>
    public class SectionUIList
    {
        public SectionUIList()
        {
            Objects = new List<SectionUIDefinition>();
        }

        /// <summary>
        /// Keeps the given list by reference.
        /// </summary>
        public SectionUIList(List<SectionUIDefinition> objs)
            : this()
        {
            this.Objects = objs;
        }

        /// <summary>
        /// Deep copy: each section is copied through the SectionUIDefinition copy constructor.
        /// </summary>
        public SectionUIList(SectionUIList section) : this()
        {
            foreach (SectionUIDefinition s in section.Objects)
            {
                Objects.Add(new SectionUIDefinition(s));
            }
        }

        public List<SectionUIDefinition> Objects { get; set; }
    }
}
