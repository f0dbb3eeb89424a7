/*
 * Builds the toolbox content and tracks what the user selects in it. The constructor makes one
 * category per direct subdirectory of the image path, fills it with element view models created
 * from that folder's .xaml files, and then appends a fixed Labels category. It also subscribes to
 * ViewModelManager element changes for the object's lifetime. Activators and behaviours become the
 * manager's only selection, and any other sender becomes SelectedElement.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels
{
	public class LHDToolBoxViewModel : ElementHWBase
	{
		public object SelectedObj
		{
			get { return _selected; }
			set { SetProperty(ref _selected, value); }
		}

		public ViewModelBase SelectedElement
		{
			get { return _selectedElement; }
			set { SetProperty(ref _selectedElement, value); }
		}

		public ObservableCollection<ElementHWBase> ContainerItems
		{
			get { return _containerItems; }
			set { SetProperty(ref _containerItems, value); }
		}

		private ObservableCollection<ElementHWBase> _containerItems;

		private ViewModelBase _selectedElement;

		private object _selected;

		string _imgPath = string.Empty;

		public LHDToolBoxViewModel(string imgPath)
		{
			_imgPath = imgPath;
			ContainerItems = new ObservableCollection<ElementHWBase>();
			LoadToolboxContent();
			// The subscription is made after loading and is never removed.
			ViewModelManager.PropertyElementChanged += new ViewModelBase.BaseEventHandler(ViewModelManager_PropertyElementChanged);
		}

		private void ViewModelManager_PropertyElementChanged(ViewModelBase sender, BaseEventArgs e)
		{
			// These two element kinds go through the manager's selection list rather than
			// SelectedElement.
			if (sender is ElementActivator || sender is ElementBehaviour)
			{
				ViewModelManager.ClearSelection();
				ViewModelManager.SelectedViewModels.Add(sender as WpfMvvmCore.Interfaces.IInteractionObject);
			}
			else
				SelectedElement = sender;
			SelectedObj = new PropertyGroupHelper();//Empty object, else not raised the property changed event of the propertygrid
		}

		private void LoadToolboxContent()
		{
			// Directory.GetDirectories throws if the path does not exist, so construction fails on
			// a bad path.
			string[] subdirectories = System.IO.Directory.GetDirectories(_imgPath);
			ElementCategory catObj;
			foreach (string dirName in subdirectories)
			{
				catObj = GetCategoryItem(dirName);
				if (catObj != null)
					ContainerItems.Add(catObj);
			}
			//add category labels
            ElementCategory lObj = new ElementCategory();
            lObj.Description = "Labels";

            ElementLabel labelElement = new ElementLabel();
            labelElement.Description = "Label";
            lObj.CategoryItems.Add(labelElement);

            ContainerItems.Add(lObj);

		}

		private ElementCategory GetCategoryItem(string path)
		{
			ElementCategory catObj = null;
			if (System.IO.Directory.Exists(path))
			{
				catObj = new ElementCategory();
				// For example, a folder ending in "Sensors" becomes a category described as
				// "Sensors".
				catObj.Description = System.IO.Path.GetFileName(path);
				string[] fileNames = System.IO.Directory.GetFiles(path, "*.xaml", SearchOption.TopDirectoryOnly);
				string [] allLines;
				foreach (string file in fileNames)
				{
					allLines = File.ReadAllLines(file);
					// Only the last line is read for the type declaration, and empty files are
					// skipped.
					if (allLines.Count<string>() > 0 && allLines.Last<string>().Contains("ElementType="))
					{
						// Each run of word characters right after a double quote is taken as a
						// candidate class name.
						var mc = Regex.Matches(allLines.Last<string>(), @"(?<=\"")[\w]+(?!=\"")");
						foreach (Match x in mc)
						{
							// Names that do not resolve, or that do not derive from ElementHWBase,
							// add nothing.
							Type t = Type.GetType(string.Concat("WpfHardwareEditor.ViewModels.Elements.", x.Value));
							if (t != null)
							{
								ElementHWBase e = (Activator.CreateInstance(t)) as ElementHWBase;
								if (e != null)
								{
									// Description keeps the file extension, and ImageUrl is the
									// full file path.
									e.Description = System.IO.Path.GetFileName(file);
									e.ImageUrl = file;
									catObj.CategoryItems.Add(e);
								}
							}
						}
					}
				}
			}
			return catObj;
		}
	}
}
