/*
 * Models one OPC UA node, a method argument or one array element in the watch tree, with change
 * notification for the property grid. The constructors copy the parent's index path, so each array
 * element records where it sits. ValueSave stores raw values and expands arrays other than byte[]
 * into child nodes the first time. Value is the grid's path, which checks access, converts and
 * notifies. The history fields hold the read window and results that the history controls edit and
 * show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Opc.UaFx;
using Opc.UaFx.Client;

namespace Annotations
{
	public sealed partial class WatchNode : NotifyingObject
	{
		private WatchNode parent;
		private bool hasHistory;
		private byte[] fileData;
		private StringEncoding fileViewMode;
		/// <summary>
		/// This is the list that history reads fill. There is no setter, so the reference stays the
		/// same for the node's life.
		/// </summary>
		private List<OpcHistoryValue> history;
		private DateTime historyEndDate;
		private int historyLimit;
		private DateTime historyStartDate;
		private bool useHistoryEndDate;
		private bool useHistoryStartDate;
		private OpcNodeInfo node;
		private List<WatchNode> nodes;
		private string name;
		private VariantType type;
		private bool status;
		private string statusDescription;
		private object value;
		private string description;
		private OpcAccessLevel accessLevel;
		/// <summary>
		/// The index path from the outermost array down, where key 0 is the outermost element
		/// position. It is null for a node whose parent had none and that never expanded an array.
		/// </summary>
		private SortedList<int, int> indexes;

		public WatchNode()
		{
            var now = DateTime.Now;
			// The default history window is the seven days up to construction time.
			historyStartDate = now.Subtract(TimeSpan.FromDays(7.0));
			historyEndDate = now;
			historyLimit = ConstantTable.GetInt(6076);
			fileData = new byte[0];
			history = new List<OpcHistoryValue>();
			nodes = new List<WatchNode>();
		}

		public WatchNode(WatchNode parent) : this()
		{
			this.parent = parent;
			if (this.parent != null) {
				if (this.parent.indexes != null) {
					// The path is copied, so adding the child's own index leaves the parent's path
					// untouched.
					indexes = new SortedList<int, int>(this.parent.indexes);
				}
			}
		}

		public WatchNode(WatchNode parent, int index) : this(parent)
		{
			// The parent's Indexes must be non-null, or indexes is null here and Add throws.
			// ValueSave creates it before making children. For example, parent path {0:2} and
			// index 5 give {0:2, 1:5}.
			indexes.Add(indexes.Count, index);
		}

		[CLSCompliant(false)]
		public WatchNode(WatchNode parent, OpcNodeInfo node) : this(parent)
		{
			this.node = node;
			// name stays null when the node has no DisplayName attribute.
			OpcAttributeInfo opcAttributeInfo = node.Attribute(OpcAttribute.DisplayName);
			if (opcAttributeInfo != null)
			{
				name = opcAttributeInfo.Value.Value.ToString();
			}
			ReadAttributes();
		}

		[CLSCompliant(false)]
		public WatchNode(WatchNode parent, OpcArgumentInfo argument) : this(parent)
		{
			name = argument.Name;
			description = argument.Description;
			// The cast keeps the numeric value of the argument's data type.
			type = (VariantType)argument.DataType;
			value = argument.DefaultValue;
			status = ConstantTable.GetInt(6088) != 0;
		}

		[Browsable(false)]
		public byte[] FileData {
			get {
				return fileData;
			}
			set {
				fileData = value;
			}
		}

		[Browsable(false)]
		public StringEncoding FileViewMode {
			get {
				return fileViewMode;
			}
			set {
				fileViewMode = value;
			}
		}

		[Browsable(false)]
		public List<OpcHistoryValue> History {
			get {
				return history;
			}
		}

		[Browsable(false)]
		public DateTime HistoryEndDate {
			get {
				return historyEndDate;
			}
			set {
				historyEndDate = value;
			}
		}

		[Browsable(false)]
		public int HistoryLimit {
			get {
				return historyLimit;
			}
			set {
				historyLimit = value;
			}
		}

		[Browsable(false)]
		public DateTime HistoryStartDate {
			get {
				return historyStartDate;
			}
			set {
				historyStartDate = value;
			}
		}

		[CLSCompliant(false), Browsable(false)]
		public OpcNodeInfo Node {
			get {
				return node;
			}
			set {
				node = value;
			}
		}

		[CLSCompliant(false), Browsable(false)]
		public List<WatchNode> Nodes {
			get {
				return nodes;
			}
			set {
				nodes = value;
			}
		}

		[Browsable(false)]
		public WatchNode Parent {
			get {
				return parent;
			}
		}

		/// <summary>
		/// Each call fetches an image from Icons and sets its Tag to an int from the table, which
		/// AddNodes uses as the tree image index. Nodes without OPC info get the default image, and
		/// an array value other than byte[] takes precedence over Type.
		/// </summary>
		[TypeConverter(typeof(Image)), Description("Wether the Image is a root image or not."), Category("Node")]
		public Image Image {
			get {
				Image image;
				if (node == null) {
					image = Icons.Default();
					image.Tag = ConstantTable.GetInt(5920);
					return image;
				}
				// byte[] counts as scalar data here, not as an array of elements.
				if (value != null && value is Array && !(value is byte[])) {
					image = Icons.Array();
					image.Tag = ConstantTable.GetInt(5924);
				} else if ((int)Type == ConstantTable.GetInt(5928)) {
					image = Icons.Method();
					image.Tag = ConstantTable.GetInt(5932);
				} else if ((int)Type == ConstantTable.GetInt(5936)) {
					image = Icons.Object();
					image.Tag = ConstantTable.GetInt(5940);
				} else if ((int)Type == ConstantTable.GetInt(5944)) {
					image = Icons.Source();
					image.Tag = ConstantTable.GetInt(5948);
				} else if ((int)Type == ConstantTable.GetInt(5952)) {
					image = Icons.File();
					image.Tag = ConstantTable.GetInt(5956);
				} else {
					image = Icons.Default();
					image.Tag = ConstantTable.GetInt(5960);
				}
				return image;
			}
		}

		[TypeConverter(typeof(string)), Description("The name of the OPC node."), Category("Node")]
		public string Name {
			get {
				return name;
			}
			set {
				// The comparison is ordinal, and only an actual change raises PropertyChanged.
				if (!string.Equals(name, value, StringComparison.Ordinal)) {
					name = value;
					OnPropertyChanged(StringTable.GetString(7254));
				}
			}
		}

		[Browsable(false)]
		public object RawValue {
			get {
				return value;
			}
		}

		[TypeConverter(typeof(EnumStringConverter<VariantType>)), Description("The type of the OPC node."), DefaultValue(VariantType.Bool), Category("Node")]
		public VariantType Type {
			get {
				return type;
			}
			set {
				if (type != value) {
					type = value;
					OnPropertyChanged(StringTable.GetString(7581));
				}
			}
		}

		[TypeConverter(typeof(string)), Description("The status of the OPC node."), Category("Node")]
		public bool Status {
			get {
				return status;
			}
			set {
				if (status != value) {
					status = value;
					OnPropertyChanged(StringTable.GetString(10228));
				}
			}
		}

		[TypeConverter(typeof(string)), Description("The status description of the OPC node."), Category("Node")]
		public string StatusDescription {
			get {
				return statusDescription;
			}
			set {
				if (!string.Equals(statusDescription, value)) {
					statusDescription = value;
					OnPropertyChanged(StringTable.GetString(10193));
				}
			}
		}

		[Browsable(false)]
		public bool UseHistoryEndDate {
			get {
				return useHistoryEndDate;
			}
			set {
				useHistoryEndDate = value;
			}
		}

		[Browsable(false)]
		public bool UseHistoryStartDate {
			get {
				return useHistoryStartDate;
			}
			set {
				useHistoryStartDate = value;
			}
		}

		[Category("Node"), Description("The value of the OPC node."), TypeConverter(typeof(StringConverter))]
		public object Value {
			get {
				// For one table-selected type the stored byte[] is shown as UTF-8 text. A value
				// that is not byte[] shows as an empty string.
				if ((int)type == ConstantTable.GetInt(5964)) {
					var raw = this.value as byte[];
					if (raw == null) {
						return string.Empty;
					}
					return System.Text.Encoding.UTF8.GetString(raw);
				}
				return this.value;
			}
			set {
				// != on object compares references, so a boxed value with equal content still
				// counts as a change.
				if (this.value != value) {
					// Only two access levels from the table allow the grid to write. Any other
					// level throws with a table message before anything is stored.
					if ((int)AccessLevel != ConstantTable.GetInt(5968)) {
						if ((int)AccessLevel != ConstantTable.GetInt(5972)) {
							throw new Exception(StringTable.GetString(10352));
						}
					}
					this.value = ConvertValue(value);
					OnPropertyChanged(StringTable.GetString(5109));
				}
			}
		}

		/// <summary>
		/// This is the raw path: it applies no access check and no conversion, and it raises no
		/// PropertyChanged.
		/// </summary>
		[CLSCompliant(false), Browsable(false)]
		public object ValueSave {
			get {
				return this.value;
			}
			set {
				if (this.value != value) {
					this.value = value;
					// Scalars and byte[] stop here, and only other arrays fan out into children.
					if (!(this.value is Array) || this.value is byte[]) {
						return;
					}
					// Children are created only once; existing children are not rebuilt, they take the new elements.
					if (Nodes.Count != 0) {
						// Updates pairwise up to the shorter length. For example, 3 children and a
						// 5-element array update only 3; the extra elements get no node, and
						// surplus children keep their old values.
						for (int i = 0; i < Nodes.Count && i < ((Array)value).Length; i++) {
							Nodes[i].ValueSave = ((Array)value).GetValue(i);
						}
						return;
					}
					int index = ConstantTable.GetInt(5976);
					foreach (object item in (Array)value) {
						// The path list is created on the first element so that the (parent,
						// index) constructor can copy it.
						if (indexes == null) {
							indexes = new SortedList<int, int>();
						}
						// Each child takes a name built from this node's Name, the index and two
						// table strings, plus this node's OPC info and type. The index then
						// advances by a table step.
						var child = new WatchNode(this, index) {
							name = string.Concat(Name, StringTable.GetString(10385), index, StringTable.GetString(10390)),
							node = node,
							type = type
						};
						index += ConstantTable.GetInt(5996);
						child.Status = Status;
						child.description = description;
						child.accessLevel = accessLevel;
						// This recursion lets a nested array element expand into its own children.
						child.ValueSave = item;
						Nodes.Add(child);
					}
				}
			}
		}

		[CLSCompliant(false), Browsable(false)]
		public SortedList<int, int> Indexes {
			get {
				return indexes;
			}
		}

		[TypeConverter(typeof(string)), Description("The description of the OPC node."), Category("Node")]
		public string Description {
			get {
				return description;
			}
			set {
				if (!string.Equals(description, value, StringComparison.Ordinal)) {
					description = value;
				}
			}
		}

		[TypeConverter(typeof(bool)), Description("A value indicating whether the node provides historical data."), Category("Node")]
		public bool HasHistory {
			get {
				return hasHistory;
			}
		}

		[TypeConverter(typeof(OpcAccessLevel)), Description("The description of the OPC node."), Category("Node")]
		public OpcAccessLevel AccessLevel {
			get {
				return accessLevel;
			}
			set {
				if (accessLevel != value) {
					accessLevel = value;
					OnPropertyChanged(StringTable.GetString(9847));
				}
			}
		}

		public override string ToString()
		{
			// Returns Name, which is null when none was set. NodeComparer and NodeEventArgs rely
			// on this text.
			return Name;
		}
	}
}
