/*
 * Groups JsonViewerFrontend objects into sections, either as a flat list of named sections or as
 * table sections with column names. SectionFrontend can nest further SectionFrontend instances
 * through ListClonedSections, forming a tree. Parameterless constructors start every list empty,
 * while value constructors store the lists given.
 */
using System.Collections.Generic;
 
namespace CalbeVo
{
    public class ObjFrontendViewer
    {
        public ObjFrontendViewer()
        {
			ListSectionFrontend = new List<SectionFrontend>();
        }

		public List<SectionFrontend> ListSectionFrontend{ get; set; }
    }

	public class SectionFrontend
	{
		public SectionFrontend()
		{
			ListObjects = new List<JsonViewerFrontend>();
			ListClonedSections = new List<SectionFrontend>();
			Name = string.Empty;
		}

		/// <summary>
		/// Does not call this(), so every member comes only from the arguments. Null lists or a
		/// null name stay null, unlike the empty defaults above.
		/// </summary>
		public SectionFrontend(List<JsonViewerFrontend> listObjects, List<SectionFrontend> listClonedSections, string name)
		{
			ListObjects = listObjects;
			ListClonedSections = listClonedSections;
			Name = name;
		}

		public List<JsonViewerFrontend> ListObjects { get; set; }
		public List<SectionFrontend> ListClonedSections { get; set; }
		public string Name { get; set; }
	}


	public class ObjectFrontendTableViewer
	{
		public ObjectFrontendTableViewer()
		{
			ListObjects = new List<JsonViewerFrontend>();
			ListSectionCloned = new List<SectionTableFrontend>();
		}

		public List<JsonViewerFrontend> ListObjects { get; set; }
		public List<SectionTableFrontend> ListSectionCloned { get; set; }
	}

	public class SectionTableFrontend
	{
		public SectionTableFrontend()
		{
			ListComponents = new List<SectionTableComponentFrontend>();
			ListPropertyColumns = new List<string>();
		}

		/// <summary>
		/// Stores both lists by reference; SectionName is set by neither constructor and stays null
		/// until assigned.
		/// </summary>
		public SectionTableFrontend(List<SectionTableComponentFrontend> listComponents, List<string> listPropertyColumns)
		{
			ListComponents = listComponents;
			ListPropertyColumns = listPropertyColumns;
		}

		public List<SectionTableComponentFrontend> ListComponents { get; set; }
		public List<string> ListPropertyColumns { get; set; }
		public string SectionName { get; set; }
	}

	public class SectionTableComponentFrontend
	{
		public SectionTableComponentFrontend()
		{
			ListObjects = new List<JsonViewerFrontend>();
		}

		/// <summary>
		/// Stores listObjects as given, so a null argument leaves ListObjects null.
		/// </summary>
		public SectionTableComponentFrontend(List<JsonViewerFrontend> listObjects)
		{
			ListObjects = listObjects;
		}

		public List<JsonViewerFrontend> ListObjects { get; set; }
	}

}
