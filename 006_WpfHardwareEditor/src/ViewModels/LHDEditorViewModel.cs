/*
 * Loads a hardware device description (an .lhd XML file) into a tree of editable element view
 * models and writes the edited values back into that same XML. ParseXML turns each VisualView into
 * an ElementContainer whose children are connectors (with pins), labels and LEDs. Every view model
 * keeps a reference to its source XElement through SetValue. UpdateXMLValues later follows those
 * references to overwrite attributes in place, and it appends new nodes for items that hold none.
 * Create builds a fresh XML skeleton for a module picked from the scanned image list. The
 * alignment, size and padding methods move the items in ViewModelManager.SelectedViewModels, using
 * the last selected item as the reference. Saving does nothing until _xmlData exists, so a file
 * must be loaded or Create must run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Win32;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Common;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Extensions;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Mvvm;
using UserControl = System.Windows.Controls.UserControl;

namespace WpfHardwareEditor.ViewModels
{
	public class LHDEditorViewModel : ElementHWBase
	{
		#region Definitions and Memberinitialisation

		/// <summary>
		/// Prefix of Title; loading a file appends " - " and a file name to it.
		/// </summary>
		private static string _name = "LHD-Editor";
		/// <summary>
		/// Static, so all editor instances share one image folder; the constructor and
		/// InitViewModel overwrite it, and ParseXML uses it to resolve relative ImgPath values.
		/// </summary>
		private static string _imgPath;
		/// <summary>
		/// Path written by SaveDevice; while it is null or empty, SaveDevice falls through to the
		/// Save As dialog.
		/// </summary>
		private string _openedFile;
		private string _title;
		/// <summary>
		/// Each of the two overlay setters clears the other flag first, so OverlayBehaviour and
		/// OverlayVisible are never both true after a set completes.
		/// </summary>
		private bool _overlayBehaviour;
		private double _padding;
		/// <summary>
		/// Chooses the axis in ApplyPadding: true sorts and stacks by Top, false sorts and spaces
		/// by Left.
		/// </summary>
		private bool _verticalPadding = false;
		/// <summary>
		/// Gate for ApplyPadding; while false, changing Padding moves nothing.
		/// </summary>
		private bool _paddingAllowed = false;
		private bool _singleSelection;
		/// <summary>
		/// Copied into each connector built by ReadVisualConnector and pushed to existing
		/// connectors by TogglePinOverlay.
		/// </summary>
		private bool _disablePinOverlay = false;
		private ObservableList<ElementHWBase> _containerItems;
		private ObservableList<ImageObject> _images;
		private ImageObject _selectedImage;
		/// <summary>
		/// Root of the loaded or newly created document; it stays null until ParseXML or Create
		/// assigns it, and both save methods do nothing while it is null.
		/// </summary>
		private XElement _xmlData;
		private bool _overlayVisible = false;
		private LHDToolBoxViewModel _toolBox;
		private ElementHWBase _selectedTabItem;
		#endregion

		#region Properties

		/// <summary>
		/// Any assignment, even false, hides the module overlay first. Trace: OverlayVisible is
		/// true and this is set to true, so OverlayVisible is set false. Its setter sees
		/// OverlayBehaviour still false and does not call back, so the nesting stops after one
		/// step.
		/// </summary>
		public bool OverlayBehaviour
		{
			get { return _overlayBehaviour; }
			set
			{
				if (OverlayVisible)
				{
					OverlayVisible = false;
				}
				SetProperty(ref _overlayBehaviour, value, "OverlayBehaviour"); 
			}
		}

		public ElementHWBase SelectedTabItem
		{
			get { return this._selectedTabItem; }
			set { SetProperty(ref this._selectedTabItem, value, "SelectedTabItem"); }
		}

		public string Title
		{
			get { return _title; }
			set { SetProperty(ref _title, value, "Title"); }
		}

		public bool SingleSelection
		{
			get { return _singleSelection; }
			set { SetProperty(ref _singleSelection, value, "SingleSelection"); }
		}

		/// <summary>
		/// Plain field wrapper that raises no change notification, unlike the other properties.
		/// </summary>
		public bool PaddingAllowed
		{
			set { _paddingAllowed = value; }
			get { return _paddingAllowed; }
		}

		/// <summary>
		/// ApplyPadding runs on every assignment, including resets to 0, so moving items depends
		/// only on PaddingAllowed.
		/// </summary>
		public double Padding
		{
			get { return _padding; }
			set
			{
				SetProperty(ref _padding, value, "Padding");
				ApplyPadding();
			}
		}

		public ImageObject SelectedImage
		{
			get { return _selectedImage; }
			set { SetProperty(ref _selectedImage, value, "SelectedImage"); }
		}

		public ObservableList<ImageObject> Images
		{
			get { return _images; }
			set { SetProperty(ref _images, value, "Images"); }
		}

		public LHDToolBoxViewModel ToolBox
		{
			get { return _toolBox; }
			set { SetProperty(ref _toolBox, value, "ToolBox"); }
		}


		/// <summary>
		/// Mirror of OverlayBehaviour: any assignment first clears OverlayBehaviour, and that
		/// nested setter finds this flag unchanged and does not call back.
		/// </summary>
		public bool OverlayVisible
		{
			get
			{
				return _overlayVisible;
			}
			set
			{
				if (OverlayBehaviour)
				{
					OverlayBehaviour = false;
				}
				SetProperty(ref _overlayVisible, value, "OverlayVisible");
			}
		}

		public string ImgPath
		{
			get { return _imgPath; }
			set { SetProperty(ref _imgPath, value, "ImgPath"); }
		}

		public ObservableList<ElementHWBase> ContainerItems
		{
			get { return _containerItems; }
			set { SetProperty(ref _containerItems, value, "ContainerItems"); }
		}

		#endregion
		#region ctors


		/// <summary>
		/// The given path is stored in the shared static field and is replaced when InitViewModel
		/// finds a VisualComponents folder.
		/// </summary>
		public LHDEditorViewModel(string imagePath)
		{
			_imgPath = imagePath;
			InitViewModel();
		}

		public LHDEditorViewModel()
		{
			InitViewModel();
		}

		/**
		 * Initialize the viewmodel to the default settings. Is called in both constructors.
		 */
		private void InitViewModel()
		{
			// Set the title property of the view model.
			Title = _name;
			// Both constructors reach here, so every instance starts in single-selection mode with
			// an empty item list.
			SingleSelection = true;
			// Initialize the item collection.
			ContainerItems = new ObservableList<ElementHWBase>();
			// We will listen to the ContextMenu event of the application user interface.
			RequestEvents.Add(Events.Control);
			// A VisualComponents folder beside the executable takes precedence over the
			// constructor argument, so the toolbox and the module scan below both use the final
			// path.
			string iPath = string.Format("{0}\\VisualComponents", AppDomain.CurrentDomain.BaseDirectory);
			if (Directory.Exists(iPath))
			{
				_imgPath = iPath;
			}

			// The toolbox must be built after _imgPath is settled, because it receives the folder
			// at construction.
			ToolBox = new LHDToolBoxViewModel(_imgPath);
			ReadModules();
			// Registers this instance under a fixed key, so a later instance registered under the
			// same key meets this one in ViewModelManager.
			ViewModelManager.AddViewModel("LHDEditor", this);
		}

		/// <summary>
		/// Fills Images with module templates that can start a new device; Create reads the chosen
		/// one through SelectedImage.
		/// </summary>
		private void ReadModules()
		{
			// When the folder is missing or holds no .xaml files, Images is never assigned and
			// keeps its previous value (null on a fresh instance).
			if (Directory.Exists(_imgPath))
			{
				// read available module information from folder
				string[] files = Directory.GetFiles(_imgPath, "*.xaml", SearchOption.AllDirectories);
				if (files != null && files.Length > 0)
				{
					Images = new ObservableList<ImageObject>();
					foreach (string f in files)
					{
						string[] lines = File.ReadAllLines(f);
						// Only the last line of each file is inspected; an empty file is skipped
						// by the count check before Last() could throw.
						if (lines.Count() > 0 && lines.Last().Contains("ElementType="))
						{
							// Matches each run of word characters that directly follows a double
							// quote and is not followed by =". For ElementType="ElementContainer"
							// the match is ElementContainer.
							MatchCollection matches = Regex.Matches(lines.Last(), "(?<=\")[\\w]+(?!=\")");
							foreach (Match m in matches)
							{
								// Only files whose marker names exactly ElementContainer become
								// selectable modules; other element types in the folder are
								// ignored.
								if (m.Value == "ElementContainer")
								{
									Images.Add(new ImageObject() { File = Path.GetFileNameWithoutExtension(f), Path = f });
								}
							}
						}
					}
				}
			}
		}

		#endregion
		#region Add, Delete, Save  Util.

		/// <summary>
		/// Writes the current editor state to the opened file, or defers to SaveDeviceAs when no
		/// file has been opened or saved yet.
		/// </summary>
		private void SaveDevice()
		{
			if (string.IsNullOrEmpty(_openedFile))
			{
				SaveDeviceAs();
				return;
			}

			// Without a loaded or created document nothing is written and no message is shown.
			if (_xmlData != null && ContainerItems != null)
			{
				UpdateXMLValues();
				_xmlData.Save(_openedFile);
			}
		}

		/// <summary>
		/// Syncs the XML and asks for a target path. The in-memory XML is updated even when the
		/// dialog is cancelled.
		/// </summary>
		private void SaveDeviceAs()
		{
			if (_xmlData != null && ContainerItems != null)
			{
				UpdateXMLValues();
				SaveFileDialog s = new SaveFileDialog();
				s.Filter = "LHD Files (*.lhd)|*.lhd";
				// ShowDialog returns a nullable bool; the .lhd filter suggests the extension.
				if (s.ShowDialog().Value)
				{
					_xmlData.Save(s.FileName);
					// The chosen path becomes the working file only when none was set before, so
					// after a Save As to a new name, SaveDevice keeps writing to the previously
					// opened path.
					if (string.IsNullOrEmpty(_openedFile))
					{
						this._openedFile = s.FileName;
					}
				}
			}
		}

		/**
		 * Update the xml attributes with the current values of the TreeView items.
		 */
		private void UpdateXMLValues()
		{
			// Each container is paired with its VisualView and VisualModule nodes, which were
			// stored by ParseXML or Create.
			foreach (ElementHWBase item in ContainerItems)
			{
				ElementContainer containerItem = item as ElementContainer;
				if (containerItem != null)
				{
					XElement moduleElement = containerItem.GetValue("VisualModuleData", null) as XElement;
					if (moduleElement != null)
					{
						XElement viewElement = containerItem.GetValue("VisualViewData", null) as XElement;
						if (viewElement != null)
						{
							// The view type enum is stored as its integer value in TypeId,
							// matching how ParseXML casts it back.
							this.SetElementXmlAttribute(viewElement, "TypeId", ((int)containerItem.ViewType).ToString());
						}

						// Module size attributes are written only for non-default values and
						// removed otherwise, so a reset size disappears from the file instead of
						// being saved as a default.
						if (!containerItem.Width.IsDefaultValue())
						{
							this.SetElementXmlAttribute(moduleElement, "Width", containerItem.Width.GetStringValue());
						}
						else
						{
							this.RemoveElementAttribute(moduleElement, "Width");
						}
						if (!containerItem.Height.IsDefaultValue())
						{
							this.SetElementXmlAttribute(moduleElement, "Height", containerItem.Height.GetStringValue());
						}
						else
						{
							this.RemoveElementAttribute(moduleElement, "Height");
						}

					}
					// Get other contents
					if (containerItem.ContainerItems != null)
					{
						foreach (ElementHWBase childItem in containerItem.ContainerItems)
						{
							// Each child type follows the same pattern: update the XML node the
							// item already holds, or create one under the module's collection node
							// and store it on the item. That way the next save updates the node
							// instead of appending a duplicate.
							if (childItem is ElementConnector)
							{
								ElementConnector connectorItem = childItem as ElementConnector;
								XElement connectorElement = childItem.GetValue("VisualConnector", null) as XElement;
								if (connectorElement != null)
								{
									this.SetConnectorProperties(connectorItem, connectorElement);
								}
								else
								{
									// Check module has "VisualConnectors" node...
									CheckElementInModule(moduleElement, "VisualConnectors");
									XElement connectorsElement = moduleElement.Descendants("VisualConnectors").FirstOrDefault();
									if (connectorsElement != null)
									{
										XElement newConnector = new XElement("VisualConnector");
										this.SetConnectorProperties(connectorItem, newConnector);
										// Set new value and add to xml
										childItem.SetValue("VisualConnector", newConnector);
										connectorsElement.Add(newConnector);
									}
								}
								// Pins are synced after the connector node exists, because new pin
								// nodes are appended under it.
								foreach (ElementHWBase pinItem in connectorItem.ConnectorPins)
								{
									XElement connectorPin = pinItem.GetValue("ConnectorPin", null) as XElement;
									if (connectorPin != null && pinItem is ElementPin)
									{
										this.SetConnectorPinProperties(pinItem as ElementPin, connectorPin);
									}
									else
									{
										// Re-read from the item because the connector node may
										// have been created earlier in this same pass and stored
										// with SetValue.
										connectorElement = childItem.GetValue("VisualConnector", null) as XElement;
										if (connectorElement != null)
										{
											XElement newConnectorPin = new XElement("ConnectorPin");
											this.SetConnectorPinProperties(pinItem as ElementPin, newConnectorPin);
											pinItem.SetValue("ConnectorPin", newConnectorPin);
											connectorElement.Add(newConnectorPin);
										}
									}
								}
							}
							else if (childItem is ElementLed)
							{
								ElementLed ledItem = childItem as ElementLed;
								XElement ledElement = childItem.GetValue("VisualLed", null) as XElement;
								if (ledElement != null)
								{
									this.SetLedProperties(ledItem, ledElement);
								}
								else if (moduleElement != null)
								{
									// Check module has "VisualLeds" node...
									CheckElementInModule(moduleElement, "VisualLeds");
									XElement ledsElement = moduleElement.Descendants("VisualLeds").FirstOrDefault();
									if (ledsElement != null)
									{
										XElement newLed = new XElement("VisualLed");
										this.SetLedProperties(ledItem, newLed);
										// Set new value and add to xml
										childItem.SetValue("VisualLed", newLed);
										ledsElement.Add(newLed);
									}
								}
							}
							else if (childItem is ElementLabel)
							{
								ElementLabel labelItem = childItem as ElementLabel;
								XElement textElement = childItem.GetValue("VisualText", null) as XElement;
								if (textElement != null)
								{
									this.SetLabelProperties(labelItem, textElement);
								}
								else
								{
									// Check module has "VisualTexts" node...
									CheckElementInModule(moduleElement, "VisualTexts");
									XElement textsElement = moduleElement.Descendants("VisualTexts").FirstOrDefault();
									if (textsElement != null)
									{
										XElement newLabel = new XElement("VisualText");
										this.SetLabelProperties(labelItem, newLabel);
										// Set new value and add to xml
										childItem.SetValue("VisualText", newLabel);
										textsElement.Add(newLabel);
									}
								}
							}
						}
					}
				}
			}
		}

		/**
		 * Check for existence of an element type inside a module element. If it does not exists, create it.
		 */
		private void CheckElementInModule(XElement module, string element)
		{
			// Descendants searches the whole module subtree, so a matching node at any depth
			// counts as present and no second one is added.
			XElement existsElement = module.Descendants(element).FirstOrDefault();
			if (existsElement == null)
			{
				XElement newElement = new XElement(element);
				module.Add(newElement);
			}
		}

		/**
		 * Update the Text element xml node to reflect the current viewmodel data.
		 */
		private void SetLabelProperties(ElementLabel labelItem, XElement textElement)
		{
			if (!labelItem.Angle.IsDefaultValue())
			{
				this.SetElementXmlAttribute(textElement, "Angle", labelItem.Angle.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(textElement, "Angle");
			}
			// Position is written here but the deprecated-attribute block at the end of this
			// method removes it again.
			this.SetElementXmlAttribute(textElement, "Position", Utilities.GetElementMarginString(labelItem.ElementMargin));
			this.SetElementXmlAttribute(textElement, "Text", labelItem.Caption);
			this.SetElementXmlAttribute(textElement, "FontFamily", labelItem.FontFamily);

			bool italic = labelItem.FontStyle == FontStyles.Italic;
			if (italic)
			{
				// Written as lowercase "true" so ReadVisualText can read it back with
				// bool.TryParse.
				this.SetElementXmlAttribute(textElement, "Italic", italic.ToString().ToLower());
			}
			else
			{
				this.RemoveElementAttribute(textElement, "Italic");
			}

			if (labelItem.FontSize != 8d)
			{
				this.SetElementXmlAttribute(textElement, "FontSize", labelItem.FontSize.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(textElement, "FontSize");
			}

			// A null brush produces an empty string, which SetElementXmlAttribute ignores, so an
			// existing ClrForeground value is left in place.
			this.SetElementXmlAttribute(textElement, "ClrForeground", (labelItem.TextColor == null ? string.Empty : Utilities.ColorToUInt(labelItem.TextColor.Color).ToString()));
			this.SetElementXmlAttribute(textElement, "ClrBackground", (labelItem.BackgroundColor == null ? string.Empty : Utilities.ColorToUInt(labelItem.BackgroundColor.Color).ToString()));

			// OpenType weights run from 1 to 999 (Normal is 400); the attribute is dropped only
			// when the weight is not positive.
			int fw = labelItem.FontWeight.ToOpenTypeWeight();
			if (fw > 0)
			{
				this.SetElementXmlAttribute(textElement, "FontWeight", fw.ToString());
			}
			else
			{
				this.RemoveElementAttribute(textElement, "FontWeight");
			}

			// Line Height
			if (!labelItem.LineHeight.IsDefaultValue())
			{
				this.SetElementXmlAttribute(textElement, "LineHeight", labelItem.LineHeight.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(textElement, "LineHeight");
			}

			// Width
			if (!labelItem.Width.IsDefaultValue())
			{
				// At 90 or 270 degrees, width and height are written swapped. A 40x10 label
				// rotated 90 is saved with Width "10" and Height "40".
				if (labelItem.Angle == 90d || labelItem.Angle == 270d)
				{
					this.SetElementXmlAttribute(textElement, "Width", labelItem.Height.GetStringValue());
				}
				else
				{
					this.SetElementXmlAttribute(textElement, "Width", labelItem.Width.GetStringValue());
				}
			}
			else
			{
				this.RemoveElementAttribute(textElement, "Width");
			}
			// Height
			if (!labelItem.Height.IsDefaultValue())
			{
				if (labelItem.Angle == 90d || labelItem.Angle == 270d)
				{
					this.SetElementXmlAttribute(textElement, "Height", labelItem.Width.GetStringValue());
				}
				else
				{
					this.SetElementXmlAttribute(textElement, "Height", labelItem.Height.GetStringValue());
				}
			}
			else
			{
				this.RemoveElementAttribute(textElement, "Height");
			}
			// Left
			if (!labelItem.Left.IsDefaultValue())
			{
				this.SetElementXmlAttribute(textElement, "Left", labelItem.Left.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(textElement, "Left");
			}
			// Top
			if (!labelItem.Top.IsDefaultValue())
			{
				this.SetElementXmlAttribute(textElement, "Top", labelItem.Top.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(textElement, "Top");
			}

			if (labelItem.AlignH != AlignmentH.Left)
			{
				this.SetElementXmlAttribute(textElement, "AlignH", ((int)labelItem.AlignH).ToString());
			}
			else
			{
				this.RemoveElementAttribute(textElement, "AlignH");
			}

			if (labelItem.AlignV != AlignmentV.Top)
			{
				this.SetElementXmlAttribute(textElement, "AlignV", ((int)labelItem.AlignV).ToString());
			}
			else
			{
				this.RemoveElementAttribute(textElement, "AlignV");
			}

			// Remove deprecated "Size" attribute (in favour of Width/Height).
			XAttribute sizeAttr = textElement.Attribute("Size");
			// The Size attribute is removed once Width/Height handling has run, so a file loaded
			// through the Size fallback is saved in the newer form.
			if (sizeAttr != null)
			{
				sizeAttr.Remove();
			}
			// Remove deprecated "Position" attribute (in favour of Left/Top).
			XAttribute posAttr = textElement.Attribute("Position");
			if (posAttr != null)
			{
				posAttr.Remove();
			}
		}

		/**
		 * Update the Led element xml node to reflect the current viewmodel data.
		 */
		private void SetLedProperties(ElementLed ledItem, XElement ledElement)
		{
			if (!ledItem.Angle.IsDefaultValue())
			{
				this.SetElementXmlAttribute(ledElement, "Angle", ledItem.Angle.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(ledElement, "Angle");
			}
			// GetRelativePath presumably turns the absolute ImageUrl back into the relative form
			// that ParseXML expands with _imgPath.
			this.SetElementXmlAttribute(ledElement, "ImgPath", Utilities.GetRelativePath(ledItem.ImageUrl));
			this.SetElementXmlAttribute(ledElement, "Position", Utilities.GetElementMarginString(ledItem.ElementMargin));
			this.SetElementXmlAttribute(ledElement, "Description", ledItem.Description);
			this.SetElementXmlAttribute(ledElement, "ClrForeground", (ledItem.Color == null ? string.Empty : Utilities.ColorToUInt(ledItem.Color.Color).ToString()));
			// An interval of zero or less removes the attribute.
			if (ledItem.Interval > 0)
			{
				this.SetElementXmlAttribute(ledElement, "Interval", ledItem.Interval.ToString());
			}
			else
			{
				this.RemoveElementAttribute(ledElement, "Interval");
			}

			if (!ledItem.Width.IsDefaultValue())
			{
				this.SetElementXmlAttribute(ledElement, "Width", ledItem.Width.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(ledElement, "Width");
			}
			if (!ledItem.Height.IsDefaultValue())
			{
				this.SetElementXmlAttribute(ledElement, "Height", ledItem.Height.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(ledElement, "Height");
			}
			// Left
			if (!ledItem.Left.IsDefaultValue())
			{
				this.SetElementXmlAttribute(ledElement, "Left", ledItem.Left.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(ledElement, "Left");
			}
			// Top
			if (!ledItem.Top.IsDefaultValue())
			{
				this.SetElementXmlAttribute(ledElement, "Top", ledItem.Top.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(ledElement, "Top");
			}

			// Remove deprecated "Size" attribute (in favour of Width/Height).
			XAttribute sizeAttr = ledElement.Attribute("Size");
			if (sizeAttr != null)
			{
				sizeAttr.Remove();
			}
			// Remove deprecated "Position" attribute (in favour of Left/Top).
			XAttribute posAttr = ledElement.Attribute("Position");
			if (posAttr != null)
			{
				posAttr.Remove();
			}


			// Remove and re-create all LedBehaviours! Otherwise recursively adding activators will result in sum(1..n) activators.
			if (ledItem.LedBehaviours != null)
			{
				// Removes every child element of the LED node, not only Behaviour nodes, before
				// the behaviours are rebuilt from the view model.
				ledElement.Elements().Remove();
				foreach (ElementBehaviour behaviour in ledItem.LedBehaviours)
				{
					XElement behaviourElement = new XElement("Behaviour");
					this.SetElementXmlAttribute(behaviourElement, "ClrForeground", (behaviour.TextColor == null ? string.Empty : Utilities.ColorToUInt(behaviour.TextColor.Color).ToString()));
					if (behaviour.Interval > 0d)
					{
						this.SetElementXmlAttribute(behaviourElement, "Interval", behaviour.Interval.ToString());
					}
					else
					{
						// The behaviour element was just created, so this removal finds nothing;
						// the attribute is simply left out.
						this.RemoveElementAttribute(behaviourElement, "Interval");
					}
					// Create activators
					// NOTE: We're using the convention that only a single root activator is allowed.
					ElementActivator rootActivator = behaviour.Activators.FirstOrDefault();
					if (rootActivator != null)
					{
						foreach (ElementActivator activator in rootActivator.Activators)
						{
							this.ReadActivator(behaviourElement, activator);
						}
					}
					ledElement.Add(behaviourElement);
				}
			}
		}

		/// <summary>
		/// Writes one activator and then, depth first, all of its nested activators as child
		/// Activator elements, so the XML nesting mirrors the Activators tree.
		/// </summary>
		private void ReadActivator(XElement parentElement, ElementActivator activator)
		{
			XElement activatorElement = new XElement("Activator");
			// ActivatorType is stored as an integer; ReadActivators casts it back without checking
			// the range.
			this.SetElementXmlAttribute(activatorElement, "TypeId", ((int)activator.AType).ToString());
			this.SetElementXmlAttribute(activatorElement, "DataString", activator.DataString);
			this.SetElementXmlAttribute(activatorElement, "Value", activator.Value);
			// Negate is only written when true; a missing attribute reads back as false.
			if (activator.Negate)
			{
				this.SetElementXmlAttribute(activatorElement, "Negate", activator.Negate.ToString().ToLower());
			}
			else
			{
				this.RemoveElementAttribute(activatorElement, "Negate");
			}
			parentElement.Add(activatorElement);

			if (activator.Activators != null
				&& activator.Activators.Count > 0)
			{
				foreach (ElementActivator child in activator.Activators)
				{
					this.ReadActivator(activatorElement, child);
				}
			}
		}

		/**
		 * Update the Connector element xml node to reflect the current viewmodel data.
		 */
		private void SetConnectorProperties(ElementConnector connectorItem, XElement connectorElement)
		{
			if (!connectorItem.Angle.IsDefaultValue())
			{
				this.SetElementXmlAttribute(connectorElement, "Angle", connectorItem.Angle.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(connectorElement, "Angle");
			}
			this.SetElementXmlAttribute(connectorElement, "ImgPath", Utilities.GetRelativePath(connectorItem.ImageUrl));
			this.SetElementXmlAttribute(connectorElement, "Position", Utilities.GetElementMarginString(connectorItem.ElementMargin));
			this.SetElementXmlAttribute(connectorElement, "Description", connectorItem.Description);
			if (!connectorItem.Width.IsDefaultValue())
			{
				if (connectorItem.Angle == 90d || connectorItem.Angle == 270d)
				{
					this.SetElementXmlAttribute(connectorElement, "Width", connectorItem.Height.GetStringValue());
				}
				else
				{
					this.SetElementXmlAttribute(connectorElement, "Width", connectorItem.Width.GetStringValue());
				}
			}
			else
			{
				this.RemoveElementAttribute(connectorElement, "Width");
			}
			if (!connectorItem.Height.IsDefaultValue())
			{
				if (connectorItem.Angle == 90d || connectorItem.Angle == 270d)
				{
					this.SetElementXmlAttribute(connectorElement, "Height", connectorItem.Width.GetStringValue());
				}
				else
				{
					this.SetElementXmlAttribute(connectorElement, "Height", connectorItem.Height.GetStringValue());
				}
			}
			else
			{
				this.RemoveElementAttribute(connectorElement, "Height");
			}
			// Left
			if (!connectorItem.Left.IsDefaultValue())
			{
				this.SetElementXmlAttribute(connectorElement, "Left", connectorItem.Left.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(connectorElement, "Left");
			}
			// Top
			if (!connectorItem.Top.IsDefaultValue())
			{
				this.SetElementXmlAttribute(connectorElement, "Top", connectorItem.Top.GetStringValue());
			}
			else
			{
				this.RemoveElementAttribute(connectorElement, "Top");
			}

			// Remove deprecated "Size" attribute (in favour of Width/Height).
			XAttribute sizeAttr = connectorElement.Attribute("Size");
			if (sizeAttr != null)
			{
				sizeAttr.Remove();
			}
			// Remove deprecated "Position" attribute (in favour of Left/Top).
			XAttribute posAttr = connectorElement.Attribute("Position");
			if (posAttr != null)
			{
				posAttr.Remove();
			}
		}

		/**
		 * Update the ConnectorPin element xml node to reflect the current viewmodel data.
		 */
		private void SetConnectorPinProperties(ElementPin connectorPin, XElement connectorPinElement)
		{
			if (!string.IsNullOrEmpty(connectorPin.Description))
			{
				this.SetElementXmlAttribute(connectorPinElement, "Description", connectorPin.Description);
			}
			else
			{
				this.RemoveElementAttribute(connectorPinElement, "Description");
			}
			if (!string.IsNullOrEmpty(connectorPin.DataString))
			{
				this.SetElementXmlAttribute(connectorPinElement, "DataString", connectorPin.DataString);
			}
			else
			{
				this.RemoveElementAttribute(connectorPinElement, "DataString");
			}

			this.SetElementXmlAttribute(connectorPinElement, "TypeId", ((int)connectorPin.ConnectorPinType).ToString());
		}

		/**
		 * Set (or update) an atribute value of an element
		 */
		private void SetElementXmlAttribute(XElement element, string property, string value)
		{
			if (string.IsNullOrEmpty(value))
				return;

			XAttribute attrib = element.Attribute(property);
			if (attrib != null)
			{
				attrib.Value = value;
			}
			else
			{
				element.Add(new XAttribute(property, value));
			}
		}

		/**
		 * Create a new device by asking for module.
		 */
		private void CreateNewDevice()
		{
			OverlayVisible = true;
		}

		/// <summary>
		/// Opens a device by path. Any extension other than .lhd (checked case-insensitively) is
		/// ignored without feedback.
		/// </summary>
		public void LoadDeviceFile(string fullFileName)
		{
			FileInfo fInfo = new System.IO.FileInfo(fullFileName);
			if (fInfo.Extension.ToLower().CompareTo(".lhd") == 0)
			{
				// The path is kept even when the file does not exist, so after picking a module
				// through the overlay, SaveDevice writes the new device to this path.
				_openedFile = fullFileName;
				// The title shows only the file name here, while LoadDevice shows the full path.
				Title = string.Format("{0} - {1}", _name, fInfo.Name);
				ViewModelManager.ClearActions();
				if (fInfo.Exists)
				{
					this.ParseXML(_openedFile);
				}
				else
				{
					CreateNewDevice();
				}
			}
		}

		/**
		 * Create a new device by loading a LHD(Light hardware description) xml file.
		 */
		private void LoadDevice()
		{
			OpenFileDialog o = new OpenFileDialog();
			o.Filter = "LHD Files (*.lhd)|*.lhd";
			if (o.ShowDialog().Value)
			{
				if (File.Exists(o.FileName))
				{
					_openedFile = o.FileName;
					Title = string.Format("{0} - {1}", _name, o.FileName);
					ViewModelManager.ClearActions();
					this.ParseXML(_openedFile);
				}
			}
		}

		/**
		 * Parse the given xml file into viewmodel objects.
		 */
		private void ParseXML(string file)
		{
			// The selection is cleared before loading, so stale selected items from the previous
			// document do not stay in ViewModelManager.
			ViewModelManager.SelectedViewModels.Clear();
			try
			{
				// If loading throws, ContainerItems has not been cleared yet, so the previous
				// items stay visible and the error appears in the message box below. _openedFile
				// was already changed by the caller.
				this._xmlData = XElement.Load(file);
				IEnumerable<XElement> moduleViews = _xmlData.Descendants("VisualView");
				// Descendants never returns null, so this check always passes, and a file without
				// views simply ends with an empty ContainerItems.
				if (moduleViews != null)
				{
					ContainerItems.Clear();
					foreach (XElement viewElement in moduleViews)
					{
						// A missing or non-numeric TypeId leaves the view type at 0.
						int viewType = 0;
						XAttribute viewAttrib = viewElement.Attribute("TypeId");
						if (viewAttrib != null)
						{
							int.TryParse(viewElement.Attribute("TypeId").Value, out viewType);
						}

						IEnumerable<XElement> modules = viewElement.Descendants("VisualModule");
						if (modules != null)
						{
							// Only the first VisualModule of each view is loaded; further modules
							// in the same view are not represented.
							XElement moduleElement = modules.FirstOrDefault();
							if (moduleElement != null)
							{
								ElementContainer item = new ElementContainer();
								item.ViewType = (ViewTypes)viewType;
								// The container's change events route keyboard deletes, copy,
								// paste and view removal back to this editor through
								// item_PropertyChanged.
								item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
								// Keeping the original nodes lets UpdateXMLValues write changes
								// back into this document rather than building a new one.
								item.SetValue("VisualModuleData", moduleElement);
								item.SetValue("VisualViewData", viewElement);

								XAttribute imageAttrib = moduleElement.Attribute("ImgPath");
								// A module without ImgPath produces no container at all, but its
								// XML stays in _xmlData and is saved unchanged.
								if (imageAttrib != null)
								{
									// Check full or relative path
									item.ImageUrl = (imageAttrib.Value.Contains(@".\") ? _imgPath + imageAttrib.Value.Remove(0, 1) : imageAttrib.Value);
									item.Description = Path.GetFileNameWithoutExtension(imageAttrib.Value);

									item.RequestEvents.Add(Events.RightMouse);
									// Toolbox items are dropped onto the module.
									item.RequestEvents.Add(Events.DROPELEMENT);
									item.SelectionAllowed = true;
									item.DropAllowed = true;
									item.SetValue("VisualModule", item);

									double width = 0;
									double height = 0;
									XAttribute widthAttrib = moduleElement.Attribute("Width");
									// Commas are turned into dots and parsed with the invariant
									// culture, so "12,5" and "12.5" both give 12.5 whatever the
									// machine locale.
									if (widthAttrib != null && double.TryParse(widthAttrib.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out width))
									{
										item.Width = width;
									}

									XAttribute heightAttrib = moduleElement.Attribute("Height");
									if (heightAttrib != null && double.TryParse(heightAttrib.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out height))
									{
										item.Height = height;
									}

									// Children are added grouped by type (all connectors, then
									// texts, then LEDs), not in document order. Descendants also
									// picks up nodes nested at any depth under the module.
									IEnumerable<XElement> connectors = moduleElement.Descendants("VisualConnector");
									if (connectors != null)
									{
										foreach (XElement connectorElement in connectors)
										{
											this.ReadVisualConnector(connectorElement, ref item);
										}
									}

									IEnumerable<XElement> textElements = moduleElement.Descendants("VisualText");
									if (textElements != null)
									{
										foreach (XElement textElement in textElements)
										{
											ReadVisualText(textElement, ref item);
										}
									}

									IEnumerable<XElement> ledElements = moduleElement.Descendants("VisualLed");
									if (ledElements != null)
									{
										foreach (XElement ledElement in ledElements)
										{
											ReadVisualLed(ledElement, ref item);
										}
									}
									this.ContainerItems.Add(item);
								}
							}
						}
					}

					// The first view becomes the active tab; with no views this sets null.
					this.SelectedTabItem = ContainerItems.FirstOrDefault();
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "Error while opening file", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Dispatches notifications raised by containers. The change name selects the action: a
		/// Delete key press removes the selected draggable items, OnCopy and OnPaste use the shared
		/// clipboard, and OnDelete removes a whole view.
		/// </summary>
		private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// This branch only runs when the sender is itself a BaseEventArgs carrying the source
			// container as its SenderObject value.
			if (e.PropertyName == "KeyAction" && sender is BaseEventArgs)
			{
				BaseEventArgs args = sender as BaseEventArgs;
				XElement element = null;
				ElementContainer senderObject = sender.GetValue("SenderObject", null) as ElementContainer;
				if (senderObject != null && args.KeyPressed == System.Windows.Input.Key.Delete)
				{
					// Delete the selected entries from the ObservableCollection
					foreach (ViewModelBase item in args.SelectedItems)
					{
						IInteractionObject baseObject = item as IInteractionObject;
						// Items that cannot be dragged are skipped, so a Delete press never
						// removes them.
						if (baseObject != null && baseObject.DragAllowed)
						{
							// Connector element?
							if (item is ElementConnector)
							{
								element = item.GetValue("VisualConnector", null) as XElement;
							}
							else if (item is ElementLabel)
							{
								element = item.GetValue("VisualText", null) as XElement;
							}
							else if (item is ElementLed)
							{
								element = item.GetValue("VisualLed", null) as XElement;
							}
							// Do we have to remove an element from the xml too?
							if (element != null)
							{
								// The matching XML node is removed together with the view model,
								// so the deleted element does not come back on the next save.
								element.Remove();
							}

							senderObject.ContainerItems.Remove(item as ElementHWBase);
						}
					}
					// The selection is cleared because the removed items may still be referenced
					// by ViewModelManager.
					ViewModelManager.ClearSelection();
				}
			}
			if (e.PropertyName == "OnCopy")
			{
				OnCopy();
			}
			if (e.PropertyName == "OnPaste")
			{
				OnPaste();
			}
			if (e.PropertyName == "OnDelete")
			{
				FrameworkElement senderObj = sender as FrameworkElement;
				if (_xmlData != null && senderObj != null
					&& senderObj.DataContext is ElementContainer)
				{
					ElementContainer item = senderObj.DataContext as ElementContainer;
					// The whole view is removed only after the user confirms with Yes.
					MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you want to remove the '{0}' view?", item.Description), "Delete View", MessageBoxButton.YesNo, MessageBoxImage.Question);
					if (result == MessageBoxResult.Yes)
					{
						XElement viewElement = item.GetValue("VisualViewData", null) as XElement;
						// A container without stored view data is left in place even after the
						// user confirms.
						if (viewElement != null)
						{
							this.ContainerItems.Remove(item);
							viewElement.Remove();
						}
					}
				}

			}
		}

		/**
		 * Read the xml data from a Text element to a label element and add it to the base element.
		 */
		private void ReadVisualText(XElement textElement, ref ElementContainer baseElement)
		{
			ElementLabel labelItem = new ElementLabel();
			labelItem.DragTemplateName = "LHDLabelTemplate";

			XAttribute textAttrib = textElement.Attribute("Text");
			if (textAttrib != null)
			{
				labelItem.Caption = textAttrib.Value;
			}

			XAttribute fontAttrib = textElement.Attribute("FontFamily");
			if (fontAttrib != null)
			{
				// The family name is stored upper-cased, and SetLabelProperties writes it back in
				// that form.
				labelItem.FontFamily = textElement.Attribute("FontFamily").Value.ToUpper();
			}

			double fonSize = 0d;
			XAttribute fontSizeAttr = textElement.Attribute("FontSize");
			if (fontSizeAttr != null && double.TryParse(fontSizeAttr.Value, out fonSize))
			{
				labelItem.FontSize = fonSize;
			}

			uint textColor;
			XAttribute textColorAttr = textElement.Attribute("ClrForeground");
			if (textColorAttr != null && uint.TryParse(textColorAttr.Value, out textColor))
			{
				Color color = Utilities.UIntToColor(textColor);
				labelItem.SetTextColor(color.R, color.G, color.B, color.A, true);
			}

			uint bgColor;
			XAttribute bgColorAttr = textElement.Attribute("ClrBackground");
			if (bgColorAttr != null && uint.TryParse(bgColorAttr.Value, out bgColor))
			{
				Color color = Utilities.UIntToColor(bgColor);
				labelItem.SetBackgroundColor(color.R, color.G, color.B, color.A, true);
			}

			double left = 0d;
			double top = 0d;
			XAttribute leftAttr = textElement.Attribute("Left");
			if (leftAttr != null)
			{
				double.TryParse(leftAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out left);
			}
			XAttribute topAttr = textElement.Attribute("Top");
			if (topAttr != null)
			{
				double.TryParse(topAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out top);
			}
			// Left and Top are used only when both are present. Otherwise the older Position
			// attribute is tried, and if that also fails, whatever was parsed is used. With only
			// Left="5", the margin becomes (5, 0).
			if (leftAttr != null && topAttr != null)
			{
				labelItem.SetMargin(left, top);
			}
			else
			{
				// Fallback support for old .lhd format using "Position"
				XAttribute positionAttr = textElement.Attribute("Position");
				int x = 0;
				int y = 0;
				if (positionAttr != null && Utilities.ParsePosition(positionAttr.Value, out x, out y))
				{
					labelItem.SetMargin(x, y);
				}
				else
				{
					// Somehow a XML error occured, set the position with the partially parsed values.
					labelItem.SetMargin(left, top);
				}
			}

			double width = 0d;
			double height = 0d;
			XAttribute widthAttr = textElement.Attribute("Width");
			if (widthAttr != null)
			{
				double.TryParse(widthAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out width);
			}
			XAttribute heightAttr = textElement.Attribute("Height");
			if (heightAttr != null)
			{
				double.TryParse(heightAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out height);
			}
			// Width and Height need both attributes; otherwise a Size attribute may supply both
			// values, and when neither form is present the label keeps its default size.
			if (widthAttr != null && heightAttr != null)
			{
				// Widths... other CAN lib versions (or old .lhd format) use "Size" instead of "Width"/"Height".
				labelItem.Width = width;
				labelItem.Height = height;
			}
			else
			{
				// BCL v2.4 SP7 has "Sizes": Take what we can get..
				XAttribute sizeAttr = textElement.Attribute("Size");
				double w = 0d;
				double h = 0d;
				if (sizeAttr != null && Utilities.ParseSize(sizeAttr.Value, out w, out h))
				{
					labelItem.Width = w;
					labelItem.Height = h;
				}
			}

			int weight;
			XAttribute fwAttr = textElement.Attribute("FontWeight");
			if (fwAttr != null && int.TryParse(fwAttr.Value, out weight))
			{
				labelItem.SetFontWeight(weight, true);
			}

			bool italic;
			XAttribute italicAttr = textElement.Attribute("Italic");
			if (italicAttr != null && bool.TryParse(italicAttr.Value, out italic))
			{
				labelItem.SetItalic(italic, true);
			}

			double lineHeight = 0d;
			XAttribute lineHeightAttr = textElement.Attribute("LineHeight");
			if (lineHeightAttr != null && double.TryParse(lineHeightAttr.Value, out lineHeight))
			{
				labelItem.LineHeight = lineHeight;
			}

			double angle;
			XAttribute angleAttr = textElement.Attribute("Angle");
			if (angleAttr != null && double.TryParse(angleAttr.Value, out angle))
			{
				labelItem.Angle = angle;
			}

			int horzAlignment;
			XAttribute horzAlignAttr = textElement.Attribute("AlignH");
			if (horzAlignAttr != null && int.TryParse(horzAlignAttr.Value, out horzAlignment))
			{
				labelItem.AlignH = (AlignmentH)horzAlignment;
			}

			int vertAlignment;
			XAttribute vertAlignAttr = textElement.Attribute("AlignV");
			if (vertAlignAttr != null && int.TryParse(vertAlignAttr.Value, out vertAlignment))
			{
				labelItem.AlignV = (AlignmentV)vertAlignment;
			}

			labelItem.RequestEvents.Add(Events.RightMouse);
			labelItem.DragAllowed = true;
			labelItem.DropAllowed = true;
			labelItem.SelectionAllowed = true;
			// The source node is stored so SetLabelProperties updates it in place and a Delete key
			// press can remove it from the XML.
			labelItem.SetValue("VisualText", textElement);

			baseElement.ContainerItems.Add(labelItem);
		}

		/**
		 * Read the xml data from a Connector element to a connector element and add it to the base element.
		 */
		private void ReadVisualConnector(XElement connectorElement, ref ElementContainer baseElement)
		{
			ElementConnector connectorItem = new ElementConnector(false);
			connectorItem.DragTemplateName = "LHDGenericTemplate";
			// New connectors pick up the current pin-overlay toggle, so connectors loaded after
			// TogglePinOverlay match the ones already shown.
			connectorItem.DisablePinOverlay = _disablePinOverlay;

			XAttribute imageAttrib = connectorElement.Attribute("ImgPath");
			if (imageAttrib != null)
			{
				// Check full or relative path
				connectorItem.ImageUrl = (imageAttrib.Value.Contains(@".\") ? _imgPath + imageAttrib.Value.Remove(0, 1) : imageAttrib.Value);
				// Pins are loaded only after ImageUrl is set, because LoadConnectorPins opens that
				// image to count the pins it defines.
				this.LoadConnectorPins(ref connectorItem, connectorElement);

				double left = 0d;
				double top = 0d;
				XAttribute leftAttr = connectorElement.Attribute("Left");
				if (leftAttr != null)
				{
					double.TryParse(leftAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out left);
				}
				XAttribute topAttr = connectorElement.Attribute("Top");
				if (topAttr != null)
				{
					double.TryParse(topAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out top);
				}
				// Unlike labels, a connector with neither Left/Top nor a parsable Position keeps
				// its default margin.
				if (leftAttr != null && topAttr != null)
				{
					connectorItem.SetMargin(left, top);
				}
				else
				{
					// Fallback support for old .lhd format using "Position"
					XAttribute positionAttr = connectorElement.Attribute("Position");
					int x = 0;
					int y = 0;
					if (positionAttr != null && Utilities.ParsePosition(positionAttr.Value, out x, out y))
					{
						connectorItem.SetMargin(x, y);
					}
				}

				double width = 0d;
				double height = 0d;
				XAttribute widthAttr = connectorElement.Attribute("Width");
				if (widthAttr != null)
				{
					double.TryParse(widthAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out width);
				}
				XAttribute heightAttr = connectorElement.Attribute("Height");
				if (heightAttr != null)
				{
					double.TryParse(heightAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out height);
				}
				if (widthAttr != null && heightAttr != null)
				{
					// Widths... other CAN lib versions (or old .lhd format) use "Size" instead of "Width"/"Height".
					connectorItem.Width = width;
					connectorItem.Height = height;
				}
				else
				{
					// BCL v2.4 SP7 has "Sizes": Take what we can get..
					XAttribute sizeAttr = connectorElement.Attribute("Size");
					double w = 0d;
					double h = 0d;
					if (sizeAttr != null && Utilities.ParseSize(sizeAttr.Value, out w, out h))
					{
						connectorItem.Width = w;
						connectorItem.Height = h;
					}
				}
				double angle;
				XAttribute angleAttr = connectorElement.Attribute("Angle");
				if (angleAttr != null && double.TryParse(angleAttr.Value, out angle))
				{
					connectorItem.Angle = angle;
				}

				XAttribute descriptionAttrib = connectorElement.Attribute("Description");
				if (descriptionAttrib != null)
				{
					connectorItem.Description = descriptionAttrib.Value;
				}

				connectorItem.RequestEvents.Add(Events.RightMouse);
				connectorItem.DragAllowed = true;
				connectorItem.DropAllowed = true;
				connectorItem.SelectionAllowed = true;
				connectorItem.SetValue("VisualConnector", connectorElement);

				baseElement.ContainerItems.Add(connectorItem);
			}
		}

		/**
		 * Load a list of Pins that belong to the connector from a Pin xml node.
		 */
		public void LoadConnectorPins(ref ElementConnector connector, XElement connectorElement)
		{
			// Now check if we have any connectorpinelements as childnodes.
			if (connectorElement != null)
			{
				// Elements reads only direct children, so pin nodes nested deeper are ignored.
				IEnumerable<XElement> pinElements = connectorElement.Elements("ConnectorPin");
				if (pinElements != null && pinElements.Count() > 0)
				{
					foreach (XElement pinElement in pinElements)
					{
						ElementPin pinItem = ReadConnectorPin(pinElement);
						if (pinItem != null)
						{
							connector.ConnectorPins.Add(pinItem);
						}
					}
				}
			}

			// Check the connectorpins by trying to load the image and look for items.
			int pinCount = 0;
			// When the image file is missing, the pins from the XML are kept as they are and no
			// count check happens.
			if (File.Exists(connector.ImageUrl))
			{
				XElement connectableElement = XElement.Load(connector.ImageUrl);
				if (connectableElement != null)
				{
					XNamespace xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
					// Only top-level children of the XAML root that carry an x:Name are searched
					// for the InteractionOverlay group.
					IEnumerable<XElement> items = connectableElement.Elements().Where(e => e.Attribute(xaml + "Name") != null);
					if (items != null)
					{
						XElement interactionGroup = items.Where(e => e.Attribute(xaml + "Name").Value == "InteractionOverlay").FirstOrDefault();
						if (interactionGroup != null)
						{
							// Each child of the overlay that has a DataContext attribute counts as
							// one pin. If the image has no such overlay, pinCount stays 0 and
							// every pin is removed.
							IEnumerable<XElement> pinItems = interactionGroup.Elements().Where(e => e.Attribute("DataContext") != null);
							if (pinItems != null)
							{
								pinCount = pinItems.Count();
							}
						}
					}
				}
				// Pins are trimmed from the end. With 5 pins in the XML and 3 in the image, the
				// last two pins and their ConnectorPin nodes are removed.
				if (connector.ConnectorPins.Count > pinCount)
				{
					// Remove too much pins.
					while (connector.ConnectorPins.Count > pinCount)
					{
						// Remove last item.
						ElementHWBase lastItem = connector.ConnectorPins.LastOrDefault();
						if (lastItem != null)
						{
							XElement element = lastItem.GetValue("ConnectorPin", null) as XElement;
							if (element != null)
							{
								element.Remove();
							}
							connector.ConnectorPins.Remove(lastItem);
						}
					}
				}
				else if (connector.ConnectorPins.Count < pinCount)
				{
					while (connector.ConnectorPins.Count < pinCount)
					{
						ElementPin pinItem = new ElementPin();
						pinItem.SelectionAllowed = true;
						// A new pin gets a node only when a connector node exists, and that node
						// is appended right away so the next save fills in its attributes.
						if (connectorElement != null)
						{
							XElement pinElement = new XElement("ConnectorPin");
							pinItem.SetValue("ConnectorPin", pinElement);

							connectorElement.Add(pinElement);
						}
						connector.ConnectorPins.Add(pinItem);
					}
				}
			}
		}

		/**
		 * Load a connectorPin from an element to a ViewModelBase object.
		 */
		private ElementPin ReadConnectorPin(XElement pinElement)
		{
			ElementPin connectorPin = null;
			if (pinElement != null)
			{
				connectorPin = new ElementPin();
				connectorPin.SelectionAllowed = true;
				// Description
				XAttribute descriptionAttrib = pinElement.Attribute("Description");
				if (descriptionAttrib != null)
				{
					connectorPin.Description = descriptionAttrib.Value;
				}
				// DataString
				XAttribute dataAttrib = pinElement.Attribute("DataString");
				if (dataAttrib != null)
				{
					connectorPin.DataString = dataAttrib.Value;
				}
				// ViewType => pinType
				XAttribute viewTypeAttrib = pinElement.Attribute("TypeId");
				if (viewTypeAttrib != null)
				{
					int val = 0;
					if (int.TryParse(viewTypeAttrib.Value, out val))
					{
						// Update the viewtype value.
						connectorPin.ConnectorPinType = (ConnectorPinType)val;
					}
				}
				connectorPin.SetValue("ConnectorPin", pinElement);
			}
			return connectorPin;
		}

		/**
		 * Read the xml data from a Led element to a Led element and add it to the base element.
		 */
		private void ReadVisualLed(XElement ledElement, ref ElementContainer baseElement)
		{
			ElementLed ledItem = new ElementLed();
			ledItem.DragTemplateName = "LHDGenericTemplate";

			XAttribute imageAttrib = ledElement.Attribute("ImgPath");
			if (imageAttrib != null)
			{
				// Check full or relative path
				ledItem.ImageUrl = (imageAttrib.Value.Contains(@".\") ? _imgPath + imageAttrib.Value.Remove(0, 1) : imageAttrib.Value);
				XAttribute descriptionAttrib = ledElement.Attribute("Description");
				if (descriptionAttrib != null)
				{
					ledItem.Description = descriptionAttrib.Value;
				}

				int interval;
				XAttribute intervalAttr = ledElement.Attribute("Interval");
				// Interval is parsed as an integer here, while behaviour intervals are parsed as
				// doubles.
				if (intervalAttr != null && int.TryParse(intervalAttr.Value, out interval))
				{
					ledItem.Interval = interval;
				}

				double left = 0d;
				double top = 0d;
				XAttribute leftAttr = ledElement.Attribute("Left");
				if (leftAttr != null)
				{
					double.TryParse(leftAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out left);
				}
				XAttribute topAttr = ledElement.Attribute("Top");
				if (topAttr != null)
				{
					double.TryParse(topAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out top);
				}
				if (leftAttr != null && topAttr != null)
				{
					ledItem.SetMargin(left, top);
				}
				else
				{
					// Fallback support for old .lhd format using "Position"
					XAttribute positionAttr = ledElement.Attribute("Position");
					int x = 0;
					int y = 0;
					if (positionAttr != null && Utilities.ParsePosition(positionAttr.Value, out x, out y))
					{
						ledItem.SetMargin(x, y);
					}
				}

				double width = 0d;
				double height = 0d;
				XAttribute widthAttr = ledElement.Attribute("Width");
				if (widthAttr != null)
				{
					double.TryParse(widthAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out width);
				}
				XAttribute heightAttr = ledElement.Attribute("Height");
				if (heightAttr != null)
				{
					double.TryParse(heightAttr.Value.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out height);
				}
				if (widthAttr != null && heightAttr != null)
				{
					ledItem.Width = width;
					ledItem.Height = height;
				}
				double angle;
				XAttribute angleAttr = ledElement.Attribute("Angle");
				if (angleAttr != null && double.TryParse(angleAttr.Value, out angle))
				{
					ledItem.Angle = angle;
				}

				uint textColor;
				XAttribute ledColorAttr = ledElement.Attribute("ClrForeground");
				if (ledColorAttr != null && uint.TryParse(ledColorAttr.Value, out textColor))
				{
					Color color = Utilities.UIntToColor(textColor);
					ledItem.SetLedColor(color.R, color.G, color.B, color.A);
				}
				ledItem.RequestEvents.Add(Events.RightMouse);
				ledItem.DragAllowed = true;
				ledItem.DropAllowed = true;
				ledItem.SelectionAllowed = true;
				ledItem.SetValue("VisualLed", ledElement);

				// The LED is added before its behaviours are read; ReadLedBehaviours fills the
				// same object, so the order does not change the result.
				baseElement.ContainerItems.Add(ledItem);

				// Read behaviours for this LED.
				this.ReadLedBehaviours(ledElement, ledItem);
			}
		}

		/**
		 * Load Led Behaviours for a specific Led-element.
		 */
		private void ReadLedBehaviours(XElement ledElement, ElementLed referenceLed)
		{
			IEnumerable<XElement> behaviours = ledElement.Elements("Behaviour");
			if (behaviours != null)
			{
				foreach (XElement behaviourElement in behaviours)
				{
					ElementBehaviour behaviourItem = new ElementBehaviour() { Expanded = true };
					XAttribute intervalAttr = behaviourElement.Attribute("Interval");
					if (intervalAttr != null)
					{
						double value = 0;
						double.TryParse(intervalAttr.Value, out value);
						behaviourItem.Interval = value;
					}

					XAttribute textColorAttr = behaviourElement.Attribute("ClrForeground");
					uint textColor;
					if (textColorAttr != null && uint.TryParse(textColorAttr.Value, out textColor))
					{
						Color color = Utilities.UIntToColor(textColor);
						behaviourItem.TextColor = new SolidColorBrush(color);
					}
					// Activators are attached under the behaviour's first existing activator. If
					// the behaviour starts with none, ReadActivators receives null and no
					// activators are loaded.
					referenceLed.LedBehaviours.Add(behaviourItem);

					// Read activators.
					ReadActivators(behaviourElement, behaviourItem.Activators.FirstOrDefault());
				}
			}
		}

		/// <summary>
		/// Rebuilds the activator tree depth first, mirroring ReadActivator on the save side; it
		/// stops on a null parent element or parent activator.
		/// </summary>
		private void ReadActivators(XElement parentElement, ElementActivator parentActivator)
		{
			if (parentElement == null || parentActivator == null)
			{
				return;
			}
			IEnumerable<XElement> activators = parentElement.Elements("Activator");
			if (activators != null)
			{
				foreach (XElement activatorElement in activators)
				{
					// Stays Undefined only when TypeId is missing; a non-numeric TypeId becomes 0
					// cast to ActivatorType.
					ElementActivator activator = new ElementActivator() { AType = ActivatorType.Undefined };
					XAttribute viewTypeAttr = activatorElement.Attribute("TypeId");
					if (viewTypeAttr != null)
					{
						int value = 0;
						int.TryParse(viewTypeAttr.Value, out value);
						activator.AType = (ActivatorType)value;
					}
					XAttribute dataAttr = activatorElement.Attribute("DataString");
					if (dataAttr != null)
					{
						activator.DataString = dataAttr.Value;
					}
					XAttribute valueAttr = activatorElement.Attribute("Value");
					if (valueAttr != null)
					{
						activator.Value = valueAttr.Value;
					}
					XAttribute negAttr = activatorElement.Attribute("Negate");
					if (negAttr != null)
					{
						bool value = false;
						bool.TryParse(negAttr.Value, out value);
						activator.Negate = value;
					}
					parentActivator.Activators.Add(activator);

					// Recursion for nested activators.
					ReadActivators(activatorElement, activator);
				}
			}
		}

		/**
		 * Removed attribute of an element
		 */
		private void RemoveElementAttribute(XElement element, string attribute)
		{
			XAttribute attrib = element.Attribute(attribute);
			if (attrib != null)
			{
				attrib.Remove();
			}
		}
		#endregion
		#region Undo/Redo/General commands

		private void UndoAction()
		{
			ViewModelManager.DoUndo();
		}

		private void RedoAction()
		{
			ViewModelManager.DoRedo();
		}

		private void ShowOverlay()
		{
			OverlayVisible = true;
		}

		private void HideOverlay()
		{
			OverlayVisible = false;
		}

		private void ShowOverlayBehaviour()
		{
			// Behaviours are edited for exactly one LED, so the overlay opens only when the
			// selection holds a single ElementLed.
			if (ViewModelManager.SelectedViewModels.Count == 1
				&& ViewModelManager.SelectedViewModels.First() is ElementLed)
			{
				OverlayBehaviour = true;
			}
			else
			{
				MessageBox.Show("Select a single LED element first.", "LED Behaviours", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		private void HideOverlayBehaviour()
		{
			OverlayBehaviour = false;
		}

		/// <summary>
		/// Builds a new one-view device from the selected module template, replacing the current
		/// items and XML. _openedFile is left as it was.
		/// </summary>
		internal virtual void Create()
		{
			// Without a chosen module the overlay simply closes and the current document stays.
			if (SelectedImage == null)
			{
				OverlayVisible = false;
				return;
			}

			this.OverlayVisible = false;
			double dHeight = double.NaN;
			double dWidth = double.NaN;
			if (SelectedImage.Width != null)
			{
				// Sizes come from the template as strings. An unparsable value makes TryParse
				// return 0, which is then turned into NaN just below, as is an explicit 0.
				double.TryParse(SelectedImage.Width.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out dWidth);
			}
			if (SelectedImage.Height != null)
			{
				double.TryParse(SelectedImage.Height.Replace(',', '.'), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out dHeight);
			}
			// NaN leaves the container's size unset, where zero would collapse it.
			if (dHeight == 0d) { dHeight = double.NaN; }
			if (dWidth == 0d) { dWidth = double.NaN; }
			// Client selected a image... create a base viewmodel to hold this image.
			this.ContainerItems.Clear();
			ElementContainer element = new ElementContainer()
			{
				Description = "Base Element",
				Angle = 0.0,
				DropAllowed = true,
				SelectionAllowed = true,
				Height = dHeight,
				Width = dWidth,
				ImageUrl = SelectedImage.Path
			};
			element.RequestEvents.Add(Events.RightMouse);
			element.RequestEvents.Add(Events.DROPELEMENT);
			element.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
			// Store module and create base XML structure.
			this._xmlData = new XElement("HWClassInfo");
			XElement hwDevice = new XElement("HWDevice");
			this._xmlData.Add(hwDevice);
			XElement visualDataNode = new XElement("VisualData");
			hwDevice.Add(visualDataNode);
			XElement visualViewNode = new XElement("VisualView");
			visualDataNode.Add(visualViewNode);
			XElement visualModuleNode = new XElement("VisualModule");
			visualViewNode.Add(visualModuleNode);
			SetElementXmlAttribute(visualModuleNode, "ImgPath", Utilities.GetRelativePath(SelectedImage.Path));
			SetElementXmlAttribute(visualModuleNode, "Width", dWidth.GetStringValue());
			SetElementXmlAttribute(visualModuleNode, "Height", dHeight.GetStringValue());
			// Storing the nodes lets UpdateXMLValues create the VisualConnectors, VisualLeds and
			// VisualTexts collections under this module when elements are added.
			element.SetValue("VisualModuleData", visualModuleNode);
			element.SetValue("VisualViewData", visualViewNode);

			this.ContainerItems.Add(element);
			this.SelectedTabItem = ContainerItems.FirstOrDefault();
		}

		#endregion
		#region Alignment and Padding

		/// <summary>
		/// Every selected item except the reference, which is the last selected, takes the
		/// reference's Left and keeps its own Top. Each item must implement IMarginable.
		/// </summary>
		private void AlignLeft()
		{
			if (ViewModelManager.SelectedViewModels.Count > 1)
			{
				IInteractionObject referenceItem = ViewModelManager.SelectedViewModels.LastOrDefault();
				IMarginable element;
				foreach (IInteractionObject item in ViewModelManager.SelectedViewModels)
				{
					if (item != referenceItem)
					{
						element = item as IMarginable;
						element.SetMargin(referenceItem.ElementMargin.LeftPosition, item.ElementMargin.TopPosition, true);
					}
				}
			}
		}

		private void AlignRight()
		{
			if (ViewModelManager.SelectedViewModels.Count > 1)
			{
				IInteractionObject referenceItem = ViewModelManager.SelectedViewModels.LastOrDefault();
				IMarginable element;
				double newPosX;
				foreach (IInteractionObject item in ViewModelManager.SelectedViewModels)
				{
					if (item != referenceItem)
					{
						element = item as IMarginable;
						// Right edges are matched: reference Left 10 and Width 30, item Width 20,
						// gives Left 20, so both end at 40.
						newPosX = referenceItem.ElementMargin.LeftPosition + referenceItem.Width - item.Width;
						element.SetMargin(newPosX, item.ElementMargin.TopPosition, true);
					}
				}
			}
		}

		private void AlignTop()
		{
			if (ViewModelManager.SelectedViewModels.Count > 1)
			{
				IInteractionObject referenceItem = ViewModelManager.SelectedViewModels.LastOrDefault();
				IMarginable element;
				foreach (IInteractionObject item in ViewModelManager.SelectedViewModels)
				{
					if (item != referenceItem)
					{
						element = item as IMarginable;
						element.SetMargin(item.ElementMargin.LeftPosition, referenceItem.ElementMargin.TopPosition, true);
					}
				}
			}
		}

		private void AlignBottom()
		{
			if (ViewModelManager.SelectedViewModels.Count > 1)
			{
				IInteractionObject referenceItem = ViewModelManager.SelectedViewModels.LastOrDefault();
				IMarginable element;
				double newPosY;
				foreach (IInteractionObject item in ViewModelManager.SelectedViewModels)
				{
					if (item != referenceItem)
					{
						element = item as IMarginable;
						// Bottom edges are matched the same way: reference Top 5 and Height 40,
						// item Height 10, gives Top 35.
						newPosY = referenceItem.ElementMargin.TopPosition + referenceItem.Height - item.Height;
						element.SetMargin(item.ElementMargin.LeftPosition, newPosY, true);
					}
				}
			}
		}

		/// <summary>
		/// The alignment and size methods act only with two or more items selected.
		/// </summary>
		private void SynchronizeHeight()
		{
			if (ViewModelManager.SelectedViewModels.Count > 1)
			{
				IInteractionObject referenceItem = ViewModelManager.SelectedViewModels.LastOrDefault();
				foreach (IInteractionObject item in ViewModelManager.SelectedViewModels)
				{
					if (item != referenceItem)
					{
						item.Height = referenceItem.Height;
					}
				}
			}
		}

		private void SynchronizeWidth()
		{
			if (ViewModelManager.SelectedViewModels.Count > 1)
			{
				IInteractionObject referenceItem = ViewModelManager.SelectedViewModels.LastOrDefault();
				foreach (IInteractionObject item in ViewModelManager.SelectedViewModels)
				{
					if (item != referenceItem)
					{
						item.Width = referenceItem.Width;
					}
				}
			}
		}

		private void SynchronizeSize()
		{
			// Height and then width are copied from the same reference item.
			SynchronizeHeight();
			SynchronizeWidth();
		}

		public void AlignVertically()
		{
			if (ViewModelManager.SelectedViewModels.Count > 1)
			{
				IInteractionObject referenceItem = ViewModelManager.SelectedViewModels.LastOrDefault();
				IMarginable element;
				double newPosY;
				foreach (IInteractionObject item in ViewModelManager.SelectedViewModels)
				{
					if (item != referenceItem)
					{
						element = item as IMarginable;
						// Vertical centres are matched: reference Top 10 and Height 40 (centre
						// 30), item Height 20, gives Top 20.
						newPosY = referenceItem.ElementMargin.TopPosition + (referenceItem.Height / 2) - (item.Height / 2);
						element.SetMargin(item.ElementMargin.LeftPosition, newPosY, true);
					}
				}
			}
		}

		public void AlignHorizontally()
		{
			if (ViewModelManager.SelectedViewModels.Count > 1)
			{
				IInteractionObject referenceItem = ViewModelManager.SelectedViewModels.LastOrDefault();
				IMarginable element;
				double newPosX;
				foreach (IInteractionObject item in ViewModelManager.SelectedViewModels)
				{
					if (item != referenceItem)
					{
						element = item as IMarginable;
						// Horizontal centres are matched the same way using Left and Width.
						newPosX = referenceItem.ElementMargin.LeftPosition + (referenceItem.Width / 2) - (item.Width / 2);
						element.SetMargin(newPosX, item.ElementMargin.TopPosition, true);
					}
				}
			}
		}

		public void VerticalPadding()
		{
			this._verticalPadding = true;
			this.SingleSelection = true;
			// Setting Padding already calls ApplyPadding, so when padding is allowed the items are
			// restacked twice with zero spacing.
			this.Padding = 0;
			this.ApplyPadding();
		}

		public void HorizontalPadding()
		{
			this._verticalPadding = false;
			this.SingleSelection = true;
			this.Padding = 0;
			this.ApplyPadding();
		}

		private void AutoSizeContent()
		{
			ViewModelManager.AutoSizeContent = !ViewModelManager.AutoSizeContent;
		}

		/// <summary>
		/// Spaces the selected items evenly along one axis. Items are sorted by position, the first
		/// stays put, and each later item is placed at the previous item's far edge plus the
		/// padding converted by GetMillimeterValue. Its old margin is recorded first so the whole
		/// move is one undo step.
		/// </summary>
		private void ApplyPadding()
		{
			if (!this.PaddingAllowed)
			{
				return;
			}
			IEnumerable<IInteractionObject> sortedItems = null;
			IInteractionObject lastItem = null;
			IMarginable element = null;

			// Undo/Redo handling is disabled while padding is applied, so that this action
			// doesn't create a redundant stack of single undo actions.

			ViewModelManager.HandleUndoRedo = false;


			StateGroupObject group = new StateGroupObject();
			if (this._verticalPadding)
			{
				// Sorting uses the selected item's own Top, even when a connector pin is then
				// replaced by its parent for the move.
				sortedItems = ViewModelManager.SelectedViewModels.OrderBy(it => it.ElementMargin.TopPosition);
				foreach (IInteractionObject item in sortedItems)
				{
					IInteractionObject validObj = item;
					// Pins cannot be moved on their own, so the parent stored under "Parent" is
					// moved in their place.
					if (validObj.IsConnectorPin)
					{
						IInteractionObject parentObject = validObj.GetValue("Parent", null) as IInteractionObject;
						if (parentObject != null)
						{
							validObj = parentObject;
						}
					}
					// Store old position.
					group.States.Add(new StateObject()
					{
						Object = validObj as ViewModelBase,
						PropertyName = "CustomElementMargin",
						Value = validObj.ElementMargin
					});

					element = validObj as IMarginable;
					if (lastItem != null
						&& validObj != sortedItems.First())
					{
						// Example: previous item at Top 0 with Height 10 and a padding converting
						// to 2 gives this item Top 12.
						double newHeight = (lastItem.ElementMargin.TopPosition + lastItem.Height) + this._padding.GetMillimeterValue();
						element.SetMargin(validObj.ElementMargin.LeftPosition, newHeight, true);
					}
					lastItem = validObj;
				}
			}
			else
			{
				// Horizontal padding
				sortedItems = ViewModelManager.SelectedViewModels.OrderBy(it => it.ElementMargin.LeftPosition);
				foreach (IInteractionObject item in sortedItems)
				{
					IInteractionObject validObj = item;
					if (validObj.IsConnectorPin)
					{
						IInteractionObject parentObject = validObj.GetValue("Parent", null) as IInteractionObject;
						if (parentObject != null)
						{
							validObj = parentObject;
						}
					}
					// Store old position.
					group.States.Add(new StateObject()
					{
						Object = validObj as ViewModelBase,
						PropertyName = "CustomElementMargin",
						Value = validObj.ElementMargin
					});

					element = validObj as IMarginable;
					if (lastItem != null
						&& validObj != sortedItems.First())
					{
						double newWidth = (lastItem.ElementMargin.LeftPosition + lastItem.Width) + this._padding.GetMillimeterValue();
						element.SetMargin(newWidth, validObj.ElementMargin.TopPosition, true);
					}
					lastItem = validObj;
				}
			}
			// Save state change objects in 1 atomic undo/redo step.
			ViewModelManager.AddUndoAction(group);


			ViewModelManager.HandleUndoRedo = true;
		}

		/// <summary>
		/// A new selection resets the padding state, so changing Padding does not move the new
		/// items until padding is allowed again.
		/// </summary>
		private void OnSelectionChange()
		{
			this.SingleSelection = false;
			this.PaddingAllowed = false;
			this.Padding = 0d;
		}
		#endregion
		#region Clipboard operations
		/// <summary>
		/// Adds the clipboard items to the active tab's container and then empties the clipboard,
		/// so each copy can be pasted once. At the next save, UpdateXMLValues updates or appends
		/// their XML nodes.
		/// </summary>
		private void OnPaste()
		{
			ElementContainer selContainer = this.SelectedTabItem as ElementContainer;
			if (selContainer != null)
			{
				foreach (IInteractionObject obj in ViewModelManager.ClipElements)
				{
					selContainer.ContainerItems.Add(obj as ElementHWBase);
				}
				ViewModelManager.ClipElements.Clear();
			}
		}

		/// <summary>
		/// Appends copies of the selected items to the clipboard without clearing it first, so
		/// copying twice before pasting pastes both sets.
		/// </summary>
		private void OnCopy()
		{
			foreach (IInteractionObject baseObj in ViewModelManager.SelectedViewModels)
			{
				ViewModelBase item = baseObj.GetCopy();
				if (item != null)
				{
					ViewModelManager.ClipElements.Add(item as IInteractionObject);
				}
			}
		}

		private void OnSelectAll()
		{
			// Selects the children of the first container, regardless of which tab is active.
			ElementContainer selContainer = ContainerItems.FirstOrDefault() as ElementContainer;
			if (selContainer != null)
			{
				foreach (ElementHWBase baseObj in selContainer.ContainerItems)
				{
					baseObj.IsElementSelected = true;
				}
			}
		}

		private void TogglePinOverlay()
		{
			// The flag is applied to every existing connector here and read by ReadVisualConnector
			// for connectors loaded later.
			_disablePinOverlay = !_disablePinOverlay;
			foreach (ElementHWBase container in ContainerItems)
			{
				ElementContainer moduleContainer = container as ElementContainer;
				if (moduleContainer != null)
				{
					foreach (ElementHWBase childElement in moduleContainer.ContainerItems)
					{
						ElementConnector connectorElement = childElement as ElementConnector;
						if (connectorElement != null)
						{
							connectorElement.DisablePinOverlay = _disablePinOverlay;
						}
					}
				}
			}
			// Make sure we don't have something selected still in the code behind!
			ViewModelManager.ClearSelection();
		}
		#endregion
	}
}
