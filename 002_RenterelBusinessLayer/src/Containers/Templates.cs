using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using CommonTypes;
using CommonTypes.Entities;

using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

using Renterel.BusinessLayer.RenterelObjects;

namespace Renterel.BusinessLayer.Containers
{
	/// <summary>
	/// Summary description for Templates.
	/// </summary>
	abstract public class Templates:AdministratieBase
	{
		/// <summary>
		/// Event delegate for TemplateList is changed
		/// </summary>
		public delegate void TemplateListChangedHandler();

		/// <summary>
		/// Raised when the list of templates has changed
		/// </summary>
		public event TemplateListChangedHandler TemplateListChanged;

		/// <summary>
		/// Raises the TemplateListChanged event
		/// </summary>
		protected virtual void OnTemplateListChanged()
		{
			// Empties the cached list before notifying, so subscribers that read AllTemplates
			// inside the handler trigger a fresh scan instead of seeing the old list.
			ClearCache();
			if (TemplateListChanged!=null) TemplateListChanged();
		}
        
		/// <summary>
		/// Root nodes that are not accepted by this template container
		/// </summary>
		abstract protected StringCollection RootNodesToHide { get; }

		/// <summary>
		/// Root node that is accepted by this template container
		/// </summary>
		abstract protected string RequiredRootNode { get; }

		/// <summary>
		/// The template must handle different behaviour depending on the filetype.
		/// The default behaviour is for invoice templates
		/// </summary>
		abstract public string DefaultTarget { get; }

		/// <summary>
		/// Creates a new empty template item
		/// </summary>
		/// <param name="withXml">Also fill the template XML</param>
		/// <returns>An empty Template object</returns>
		abstract public Template CreateEmptyItem(bool withXml);

		/// <summary>
		/// Collection of all templates structure
		/// </summary>
		protected TemplateCollection AllTemplates
		{
			// Lazy cache. An empty collection counts as "not loaded", so when every source yields
			// nothing the full scan runs again on each access.
			get
			{
				// Keeps the Count check below from failing if a subclass set the field to null.
				if (_allTemplates == null) _allTemplates = new TemplateCollection();
				if (_allTemplates.Count == 0)
					_allTemplates = GetAllTemplates();
				return _allTemplates;
			}
		}
		/// <summary>
		/// ClearCache calls Clear on this field directly, so it must never be assigned null.
		/// </summary>
		protected TemplateCollection _allTemplates = new TemplateCollection();
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="admin">Administratie</param>
		protected Templates(Administratie admin)
			:base(admin)
		{
		}

		/// <summary>
		/// Creates a new empty template item
		/// </summary>
		/// <param name="withXml">Also fill the template XML</param>
		/// <param name="fileName">Source filename</param>
		/// <returns>An empty Template object with Source set to fileName</returns>
		protected Template CreateEmptyItem(bool withXml,string fileName)
		{
			Template result = CreateEmptyItem(withXml);
			result.Source = fileName;
			return result;
		}

		/// <summary>
		/// Get all templates from file and database
		/// </summary>
		/// <returns>An array of found templates</returns>
		public TemplateCollection GetAllTemplates()
		{
			TemplateCollection result = new TemplateCollection(); 

			// The program folder is always scanned. Administration and data folders depend on
			// SpecialPath, and the databases are always queried. The repository is queried only
			// when it is online.
			result.Add(GetFileTemplates(@"%RENTEREL%"+Path.DirectorySeparatorChar+@"Templates"+Path.DirectorySeparatorChar+@"Report"));
			// GetFileTemplates translates %ADMINISTRATIE% through SpecialPath, so this folder is
			// scanned only when an administration directory is known.
			if (Administratie.AdministratieInfo!=null && Administratie.AdministratieInfo.SpecialPath!=null && Administratie.AdministratieInfo.SpecialPath.AdministratieDirectory != null)
			{
				result.Add(GetFileTemplates(@"%ADMINISTRATIE%"));
			}
			if (Administratie.AdministratieInfo!=null && Administratie.AdministratieInfo.SpecialPath!=null)
			{
				if (Administratie.AdministratieInfo.SpecialPath.AdministratieDirectory!=null && Administratie.BusinessLayer.DataDirectory != null)
				{
					// Compared case-insensitively, so the same folder is not scanned twice when
					// %DATA% and the administration directory point to the same place and differ
					// only in case.
					if (Administratie.AdministratieInfo.SpecialPath.AdministratieDirectory.ToUpper(CultureInfo.InvariantCulture) != Administratie.BusinessLayer.DataDirectory.ToUpper(CultureInfo.InvariantCulture))
					{
						result.Add(GetFileTemplates(@"%DATA%"));
					}
				}
				else
				{
						// When either directory is unknown, duplicates cannot be ruled out, so
						// %DATA% is scanned anyway.
						result.Add(GetFileTemplates(@"%DATA%"));
				}

			}
			
			result.Add(GetDBTemplates(@"DB.admin://"));
			result.Add(GetDBTemplates(@"DB.master://"));

			if (Administratie.RepoOnline()==RepoStatus.Online)
			{
				// ownOny is false, so the repository listing is not limited to the user's own
				// templates.
				result.Add(GetRepoTemplates(@"repo.files://", false));
			}
			
			return result;
		}

		/// <summary>
		/// Get all templates of a specific template source (From database, from file, etc)
		/// </summary>
		/// <param name="tc">Template connection to search for</param>
		/// <returns>A sorted list of templates</returns>
		public TemplateCollection GetAllTemplates(TemplateSource tc)
		{
			TemplateCollection result = new TemplateCollection();
			foreach (Template template in AllTemplates)
			{
				// TemplateSource.All acts as a wildcard. Any other value must match SourceType
				// exactly.
				if (tc==TemplateSource.All || template.SourceType==tc)
					result.Add(template);
			}
			return result;
		}

		/// <summary>
		/// Returns a list of editable templates.
		/// This is a sorted list of the templates unmarked as System templates.
		/// </summary>
		/// <returns>A sorted list of editable templates</returns>
		protected TemplateCollection GetEditableTemplates()
		{
			TemplateCollection result = new TemplateCollection();
			foreach (Template template in AllTemplates)
			{
				if (!template.IsSystem)
					result.Add(template);
			}
			return result;
		}

		/// <summary>
		/// Turns XML into a Template entity
		/// </summary>
		/// <param name="xml">XML containing the entire Template</param>
		/// <param name="sourcePrefix">Source to write into the Source property</param>
		/// <param name="name">Template's name. Only used if the Template is marked with XMLError, otherwise
		/// the name in the xml is used.</param>
		/// <returns>A template, or null if the XML could not be parsed.</returns>
		protected Template XmlToTemplate(string xml,string sourcePrefix,string name)
		{
			Template result = null;
			try
			{
				Node tempNode;
				// Throws XmlException on malformed input, which is caught below and gives null. A
				// well-formed document without RequiredRootNode gives an XMLError placeholder
				// instead.
				tempNode = new Document(xml).SelectSingleNode(RequiredRootNode);
				if (tempNode!=null)
				{
					result = GetTemplate(tempNode);
					result.Source = sourcePrefix+name;
				}
                else
				{
					// A placeholder keeps the entry visible, for example so it can be deleted,
					// while GetTemplates skips it because XMLError is set.
					result = CreateEmptyItem(false);
					result.Naam = name;
					result.Source = sourcePrefix+name;
					result.XMLError = true;
				}
            }
			catch(XmlException)
			{
			}
			return result;
		}

		/// <summary>
		/// Get all templates that are stored in a file folder
		/// </summary>
		/// <param name="templateFolder">The file folder to search</param>
		/// <returns>An array of templates found</returns>
		protected TemplateCollection GetFileTemplates(string templateFolder)
		{
			TemplateCollection result = new TemplateCollection();
			// Translates placeholders such as %RENTEREL% into real paths. This dereferences
			// AdministratieInfo without a null check, unlike the callers' guards in
			// GetAllTemplates.
			if (Administratie.AdministratieInfo.SpecialPath != null) templateFolder = Administratie.AdministratieInfo.SpecialPath.Translate(templateFolder);

			// An empty folder string means nothing to scan (%DATA% without a "datafolder"
			// setting becomes empty). A null string would throw here.
			if (templateFolder.Length == 0) return result; // No folder to look in

			DirectoryInfo templateDir = new DirectoryInfo(templateFolder);
			if (templateDir.Exists)
			{
				FileInfo[] templateFileList = templateDir.GetFiles("*.xml");
				foreach (FileInfo templateFile in templateFileList)
				{
					bool hideTemplate = false;
					Template tempResult = null;
					try
					{
						Document templateDoc = new Document();
						templateDoc.Load(templateFile.FullName);
						// A file is dropped as soon as any hidden root node matches, which
						// excludes templates that belong to a sibling container.
						foreach (string node in RootNodesToHide)
						{
							if (templateDoc.SelectSingleNode(node)!=null) hideTemplate=true;
						}

						if (!hideTemplate)
						{
							Node tempNode;
							tempNode = templateDoc.SelectSingleNode(RequiredRootNode);
							if (tempNode!=null)
							{
								tempResult = GetTemplate(tempNode);
								tempResult.Source="file://"+templateFile.FullName;
							}
							else
							{
								tempResult = CreateEmptyItem(false);
								tempResult.Naam = templateFile.Name;
								tempResult.Source="file://"+templateFile.FullName;
								tempResult.XMLError = true;
							}
						}
					}
					catch(XmlException)
					{
						// Unparseable files are still listed as XMLError placeholders named after
						// the file, so the user sees them.
						tempResult = CreateEmptyItem(false);
						tempResult.Naam = templateFile.Name;
						tempResult.Source="file://"+templateFile.FullName;
						tempResult.XMLError = true;
					}
					catch(IOException ioEx)
					{
						// IO failures are only logged, and tempResult stays null, so the file is
						// left out of the result.
						Administratie.BusinessLayer.WriteErrorLog(ioEx);
					}
					
					if (tempResult!=null) result.Add(tempResult);
				}
			}
			return result;
		}

		/// <summary>
		/// Get all templates that are stored in IT-Repository database
		/// </summary>
		/// <param name="sourcePrefix">The source connection</param>
		/// <param name="ownOny">Only search in own users templates</param>
		/// <returns>An array of templates found</returns>
		protected TemplateCollection GetRepoTemplates(string sourcePrefix, bool ownOny)
		{
			TemplateCollection result = new TemplateCollection();
			Document folderDoc = Administratie.GetFileSystemTree(sourcePrefix, ownOny);
			FileCollection templateFileList = new FileCollection();

			 // Omvandla fil-trädet till en lista av templates
			if (folderDoc != null)
			{
				// Selects every file node below any dir element with type template, at any depth.
				var templateDirList =  folderDoc.Root.SelectNodes("dir//file[@type='template']");

				foreach (Node t in templateDirList)
				{
					CommonTypes.Entities.File f = new CommonTypes.Entities.File();
					f.Directory = t.GetAttribute("dir");
					f.Name = t.GetAttribute("name");
					f.ID = 0;
					// Created and Modified both come from the single @date attribute.
					f.Length = Conversions.StringToInt(t.GetText("@size"));
					f.Created = new CommonTypes.Entities.DateTime(Conversions.FromXmlDate(t.GetText("@date")));
					f.Modified = new CommonTypes.Entities.DateTime(Conversions.FromXmlDate(t.GetText("@date")));
					f.DispName = t.GetAttribute("dispname");

					templateFileList.Add(f);
				}
			}


			// Titta om alla templates är giltiga
			foreach (CommonTypes.Entities.File templateFile in templateFileList)
			{
				bool hideTemplate = false;
				Template tempResult = null;
				try
				{
					Document templateDoc = new Document();
					string templateStr = Administratie.LoadFileAsText(sourcePrefix+(templateFile.Directory.Length>0?templateFile.Directory+"\\":"")+templateFile.Name);
					if (templateStr!=null)
					{
						templateDoc.LoadXml(templateStr);
						foreach (string node in RootNodesToHide)
						{
							if (templateDoc.SelectSingleNode(node)!=null) hideTemplate=true;
						}

						if (!hideTemplate)
						{
							Node tempNode;
							tempNode = templateDoc.SelectSingleNode(RequiredRootNode);
							if (tempNode!=null)
							{
								tempResult = GetTemplate(tempNode);
								tempResult.Source = sourcePrefix+templateFile.FullName;
							}
							else
							{
								tempResult = CreateEmptyItem(false);
								tempResult.Naam = templateFile.Name;
								tempResult.Source = sourcePrefix+templateFile.FullName;
								tempResult.XMLError = true;
							}
						}
					}
					else
					{
						// A null load result is treated like unreadable XML, so the entry is kept
						// as an XMLError placeholder.
						tempResult = CreateEmptyItem(false);
						tempResult.Naam = templateFile.Name;
						tempResult.Source = sourcePrefix+templateFile.FullName;
						tempResult.XMLError = true;
					}
				}
				catch(XmlException)
				{
					tempResult = CreateEmptyItem(false);
					tempResult.Naam = templateFile.Name;
					tempResult.Source = sourcePrefix+templateFile.FullName;
					tempResult.XMLError = true;
				}
				catch(IOException ioEx)
				{
					Administratie.BusinessLayer.WriteErrorLog(ioEx);
				}



				if (tempResult!=null) result.Add(tempResult);
			}			
			return result;
		}

		/// <summary>
		/// Get all templates that are stored in a database
		/// </summary>
		/// <param name="sourcePrefix">The source connection</param>
		/// <returns>An array of templates found</returns>
		protected TemplateCollection GetDBTemplates(string sourcePrefix)
		{
            TemplateCollection result = new TemplateCollection();

			FileCollection templateFileList = Administratie.GetAllFiles(sourcePrefix,"*.xml");
			foreach (CommonTypes.Entities.File templateFile in templateFileList)
			{
				bool hideTemplate = false;
				Template tempResult = null;
				try
				{
					Document templateDoc = new Document();
					// Uses the same path construction and placeholder rules as the repository scan
					// above.
					string templateStr = Administratie.LoadFileAsText(sourcePrefix+(templateFile.Directory.Length>0?templateFile.Directory+"\\":"")+templateFile.Name);
					if (templateStr!=null)
					{
						templateDoc.LoadXml(templateStr);
						foreach (string node in RootNodesToHide)
						{
							if (templateDoc.SelectSingleNode(node)!=null) hideTemplate=true;
						}

						if (!hideTemplate)
						{
							Node tempNode;
							tempNode = templateDoc.SelectSingleNode(RequiredRootNode);
							if (tempNode!=null)
							{
								tempResult = GetTemplate(tempNode);
								tempResult.Source = sourcePrefix+templateFile.FullName;
							}
							else
							{
								tempResult = CreateEmptyItem(false);
								tempResult.Naam = templateFile.Name;
								tempResult.Source = sourcePrefix+templateFile.FullName;
								tempResult.XMLError = true;
							}
						}
					}
					else
					{
						tempResult = CreateEmptyItem(false);
						tempResult.Naam = templateFile.Name;
						tempResult.Source = sourcePrefix+templateFile.FullName;
						tempResult.XMLError = true;
					}
				}
				catch(XmlException)
				{
					tempResult = CreateEmptyItem(false);
					tempResult.Naam = templateFile.Name;
					tempResult.Source = sourcePrefix+templateFile.FullName;
					tempResult.XMLError = true;
				}
				catch(IOException ioEx)
				{
					Administratie.BusinessLayer.WriteErrorLog(ioEx);
				}



				if (tempResult!=null) result.Add(tempResult);
			}			
			return result;
		}

		/// <summary>
		/// Get all templates of a specific type used by a list of targetas
		/// </summary>
		/// <param name="mainType">Template main type to search for</param>
		/// <param name="targets">List of Targets to search in</param>
		/// <returns>An array of templates found</returns>
		public TemplateCollection GetTemplates(TemplateType mainType, StringCollection targets)
		{
			// TemplateType.Anders as the subtype acts as "any subtype".
			return GetTemplates(mainType,targets,false,TemplateType.Anders);
		}

		/// <summary>
		/// Get all templates of a specific subtype (Older then present system)
		/// </summary>
		/// <param name="mainType">Template main type to search for</param>
		/// <param name="targets">List of Targets to search in</param>
		/// <param name="subType">Template subtype to search for</param>
		/// <returns>An array of templates found</returns>
		public TemplateCollection GetTemplates(TemplateType mainType, StringCollection targets, TemplateType subType)
		{
			return GetTemplates(mainType,targets,false,subType);
		}

		/// <summary>
		/// Get all templates of a specific type used by a list of targetas
		/// </summary>
		/// <param name="mainType">Template main type to search for</param>
		/// <param name="targets">List of Targets to search in</param>
		/// <param name="forceRescan">Always do a new search</param>
		/// <returns>An array of templates found</returns>
		public TemplateCollection GetTemplates(TemplateType mainType, StringCollection targets, bool forceRescan)
		{
			return GetTemplates(mainType,targets,forceRescan,TemplateType.Anders);
		}

		/// <summary>
		/// Get all templates of a specific type and subtype
		/// </summary>
		/// <param name="mainType">Template main type to search for</param>
		/// <param name="targets">List of Targets to search in</param>
		/// <param name="forceRescan">Always do a new search</param>
		/// <param name="subType">Template subtype to search for</param>
		/// <returns>An array of templates found</returns>
		public TemplateCollection GetTemplates(TemplateType mainType, StringCollection targets, bool forceRescan, TemplateType subType)
		{
			// Clearing makes AllTemplates below rescan every source.
			if (forceRescan) ClearCache();
			TemplateCollection result = new TemplateCollection();
			foreach (Template t in AllTemplates)
			{
				if (!t.XMLError)
				{
					// An empty targets list matches every target. Otherwise one contained target
					// is enough.
					if (targets.Count>0)
					{
						bool tTarget = false;
						foreach (string target in targets)
						{
							if (t.Target.Contains(target)) tTarget = true;
						}
						if (!tTarget) continue;
					}
					// mainType Anders matches every type. Factuur templates also serve Contantbon and
					// Order requests.
					if (t.Type == mainType || TestFactuurUitzondering(t.Type, mainType)  || mainType == TemplateType.Anders)
					{
						if (subType == TemplateType.Anders)
						{
							result.Add(t);
						}
						else
						{
							if (t.SubType == subType || TestFactuurUitzondering(t.SubType, subType))
							{
								result.Add(t);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Search for a template
		/// </summary>
		/// <param name="source">Template to search for</param>
		/// <returns>The found template or null</returns>
        public Template FindFromSource(string source)
		{
			foreach (Template t in AllTemplates)
			{
				// Case-insensitive match using the current culture. A null Source on a cached
				// template, or a null source argument, throws.
				if (t.Source.ToUpper() == source.ToUpper())
				{
					return t;
				}
			}
			return null;
		}

		/// <summary>
		/// Test Invoice exception
		/// </summary>
		/// <param name="templateType">Template type</param>
		/// <param name="requestedType">Requested template type</param>
		/// <returns>Result</returns>
		protected bool TestFactuurUitzondering(TemplateType templateType, TemplateType requestedType)
		{
			// Skapa ett undantag för Fakturor
			if (templateType == TemplateType.Factuur)
			{
				// Only a template of type Factuur is widened. The relation is one way: a
				// Contantbon template never matches a Factuur request.
				if (requestedType == TemplateType.Factuur) return true;
				if (requestedType == TemplateType.Contantbon) return true;
				if (requestedType == TemplateType.Order) return true;
			}
			return false;
		}

		/// <summary>
		/// Gets template XML
		/// </summary>
		/// <param name="t">A template</param>
		/// <returns>Returns the XML. Empty string if failure!</returns>
		public string LoadTemplate(Template t)
		{
			string result = "";
			if (t.Source == null) return result;
			if (t.Source.Length == 0) return result;

			Document templateFileDoc = new Document();
			string templateStr = Administratie.LoadFileAsText(t.Source);
			if (templateStr == null) return result;
			if (templateStr.Length == 0) return result;
			// Strips a leading byte order mark, U+FEFF, that the text loader can leave in the
			// string. Without this, LoadXml would reject the text.
			if (templateStr[0] == 0xFEFF) 
				templateFileDoc.LoadXml(templateStr.Substring(1));
			else
				templateFileDoc.LoadXml(templateStr);

			// Round-trips through the XML document, so the result is normalised. Malformed XML
			// throws XmlException here instead of returning an empty string.
			result = templateFileDoc.OuterXml;
			return result;
		}

		/// <summary>
		/// Search for a template matching the specified conditions
		/// </summary>
		/// <param name="name">Template name</param>
		/// <param name="type">Template main type</param>
		/// <param name="media">Media</param>
		/// <returns>Returns the corresponding template</returns>
		public Template FindTemplate(string name, TemplateType type, string media)
		{
			foreach (Template t in GetTemplates(type, new StringCollection(media)))
			{
				if (t.Naam == name)
				{
					return t;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds Template from file
		/// </summary>
		/// <param name="fileName">File name</param>
		/// <returns>Template</returns>
		public Template GetTemplate(string fileName)
		{
			// Only wraps the file name as Source. Nothing is read or parsed.
			Template result = CreateEmptyItem(false, fileName);
			return result;
		}

		/// <summary>
		/// Returns a editable Template object from xml
		/// </summary>
		/// <param name="template">Xml node containing the template</param>
		/// <returns>A template</returns>
		protected virtual Template GetTemplate(Node template)
		{
			Template result = CreateEmptyItem(false);
			// Email templates get an empty default target. All others get the container's
			// DefaultTarget.
			if (template.GetText("@type") == @"email")
			{
				result.UpdateSource(template,"");
			}
			else
			{
				result.UpdateSource(template,DefaultTarget);
			}
			return result;
		}

		/// <summary>
		/// Deletes a template
		/// </summary>
		/// <param name="t">The template to delete</param>
		/// <returns>True if the template was deleted</returns>
		public bool DeleteTemplate(Template t)
		{
			bool result = false;
			// Local files are deletable except those under the %RENTEREL% program folder. A null
			// Source throws.
			if (t.Source.StartsWith(@"file:",StringComparison.OrdinalIgnoreCase) && !t.Source.StartsWith(@"file://%RENTEREL%/",StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					FileInfo fi = new FileInfo(Administratie.GetFileName(t.Source));
					if (fi.Exists)
					{
						fi.Delete();
						result = true;
					}
				}
				catch(IOException ioEx)
				{
					Administratie.BusinessLayer.WriteErrorLog(ioEx);
				}
			}
			if (t.Source.StartsWith(@"db.",StringComparison.OrdinalIgnoreCase))
			{
				result = Administratie.DeleteFile(t.Source);
			}
			else if (t.Source.StartsWith(@"repo.",StringComparison.OrdinalIgnoreCase))
			{
				result = Administratie.DeleteFile(t.Source);
			}
			// OnTemplateListChanged clears the cache again itself, so the ClearCache before it is
			// redundant but harmless.
			if (result) 
			{
				ClearCache();
				OnTemplateListChanged();
			}

			return result;
		}

		/// <summary>
		/// Gets the user template folder
		/// </summary>
		/// <param name="create">Create the folder if not exists.</param>
		/// <returns>Template folder path. Null if the folder is not available</returns>
		public string GetUserTemplatePath(bool create)
		{
			string result = Administratie.BusinessLayer.DataDirectory;
			// Without a data directory there is no user template folder. A null DataDirectory
			// would throw here.
			if (result.Length == 0) return null;

			result = Misc.AddBS(result) + @"Templates";
			DirectoryInfo templateDir = new DirectoryInfo(result);

			if (templateDir.Exists) return result;
			if (create)
			{
				try
				{
					templateDir.Create();
					return result;
				}
				catch(IOException ioEx)
				{
					Administratie.BusinessLayer.WriteErrorLog(ioEx);
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Saves the Template
		/// </summary>
		/// <param name="t">Template to save</param>
		/// <param name="xml">Template XML</param>
		/// <param name="modified">Modification time</param>
		/// <returns>True if success!</returns>
		public bool SaveTemplate(Template t, string xml, System.DateTime modified)
		{
			// Copies the XML into the template first so that CreateMetadata can read the
			// description from it.
			if (t.Xml==null && xml!=null && xml.Length>0)
			{
				t.Xml = xml;
			}
			return SaveTemplate(t,xml,modified,CreateMetadata(t));
		}

		/// <summary>
		/// Create Template's metadata XML
		/// </summary>
		protected string CreateMetadata(Template t)
		{
			// Metadata is only produced for the online repository. Otherwise an empty string is
			// passed on.
			if (Administratie.RepoOnline() != RepoStatus.Online)
				return "";

			string Description = "";
			string DispName = "";

			// För att förhindra exception
			if (t.Source != null)
			{
				DispName = t.Source;
				DispName = DispName.Replace(@"DB.master://","");
				DispName = DispName.Replace(@"DB.admin://","");
				DispName = DispName.Replace(@"system://","");
				DispName = DispName.Replace(@"repo.files://","");
				DispName = DispName.Replace(@"file://", "");
			}

			try
			{
				Document TempDoc = new Document(t.Xml);
				// A missing or unparseable t.Xml only leaves the description empty.
				Description = TempDoc.Root.GetText("@name").Trim();
			}
			catch (XmlException) {}

			// Metadata
			Document MetaData = new Document(@"<metadata/>");
			MetaData.Root.AppendChild("type", this.RequiredRootNode);
			if (Description.Length > 0) MetaData.Root.AppendChild("desc", Description);
			if (DispName.Length > 0) MetaData.Root.AppendChild("dispname", DispName);
								
			return MetaData.OuterXml;
		}

		/// <summary>
		/// Saves the Template
		/// </summary>
		/// <param name="t">Template to save</param>
		/// <param name="xml">Template XML</param>
		/// <param name="modified">Modification time</param>
		/// <param name="metadata">Metadata XML</param>
		/// <returns>True if success!</returns>
		protected bool SaveTemplate(Template t, string xml, System.DateTime modified, string metadata)
		{
			bool result = false;
			try
			{
				// Parses first, so malformed XML is never written. The error is stored on the
				// template instead.
				Document templateFileDoc = new Document(xml);
				result = Administratie.SaveFileAsText(t.Source, templateFileDoc.OuterXml, modified, metadata);
			}
			catch(XmlException xmlEx)
			{
				t.LastException = xmlEx;
				t.XMLError = true;
				result = false;
			}
			if (result) 
			{
				ClearCache();
				OnTemplateListChanged();
			}
			return result;
		}

		/// <summary>
		/// Clears the Template cache and forces the container to re-cache the templates.
		/// </summary>
		public void ClearCache()
		{
			_allTemplates.Clear();
		}

		/// <summary>
		/// Runs a basic check if the template is valid
		/// </summary>
		/// <param name="t">Template to check</param>
		/// <param name="checkLoad">True if file should be loaded to test validity (if source is a file)</param>
		/// <returns>True if check ok. False if check failed.</returns>
		public bool CheckTemplate(Template t, bool checkLoad)
		{
			bool result = CommonTypes.Entities.Template.BasicTemplateCheck(t);
			if (!result) return false;

			// Kolla om Templaten kan laddas
			if (!checkLoad) return result;
			// A load that returns an empty string, or malformed XML, counts as failure.
			try
			{
				return (LoadTemplate(t).Length>0);
			}
			catch (XmlException)
			{
				return false;
			}
		}
	}
}
