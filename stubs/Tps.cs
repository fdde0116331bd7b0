// Stand-in for ABB's FlexPendant SDK (the TPS user interface), which cannot be had here:
// only the members that the Dispense dialogs call, made on the System.Windows.Forms controls.
using System.Drawing;
using System.Reflection;
using System.Resources;

namespace ABB.Robotics.Tps.Resources
{
	/// <summary>
	/// Strings from a .resources resource, images from the resources embedded under their file names.
	/// </summary>
	public class TpsResourceManager
	{
		private ResourceManager _strings;
		private Assembly _assembly;

		public TpsResourceManager(string baseName, Assembly assembly) {
			_strings = new ResourceManager(baseName, assembly);
			_assembly = assembly;
		}

		public string GetString(string name) {
			return _strings.GetString(name);
		}

		public Image GetImage(string name) {
			return Image.FromStream(_assembly.GetManifestResourceStream(name));
		}
	}
}

namespace ABB.Robotics.Tps.Windows.Forms
{
	public static class TpsFont
	{
		public static readonly Font Font10b = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);
		public static readonly Font Font12 = new Font(FontFamily.GenericSansSerif, 12);
		public static readonly Font Font14 = new Font(FontFamily.GenericSansSerif, 14);
	}

	public class TextBox : System.Windows.Forms.TextBox
	{
	}

	public class MainMenu : System.Windows.Forms.MainMenu
	{
	}

	public class ColumnHeader : System.Windows.Forms.ColumnHeader
	{
	}

	public class ListViewItem : System.Windows.Forms.ListViewItem
	{
		public ListViewItem(string text) : base(text) {
		}

		// Holds nothing to free: its Tag stays readable.
		public void Dispose() {
		}
	}

	/// <summary>
	/// A list view whose rows are activated by one tap.
	/// </summary>
	public class ListView : System.Windows.Forms.ListView
	{
		private ListViewItemCollection _items;

		public ListView() {
			Activation = System.Windows.Forms.ItemActivation.OneClick;
			FullRowSelect = true;
			_items = new ListViewItemCollection(this);
		}

		public bool ShowSelection {
			get { return !HideSelection; }
			set { HideSelection = !value; }
		}

		// The TPS list shows its number of items; this stand-in does not draw it.
		public bool ShowNumberOfItems { get; set; }

		public ListViewItem SelectedItem {
			get { return SelectedItems.Count > 0 ? (ListViewItem)SelectedItems[0] : null; }
		}

		public new ListViewItemCollection Items {
			get { return _items; }
		}

		public new class ListViewItemCollection
		{
			private System.Windows.Forms.ListView.ListViewItemCollection _items;

			internal ListViewItemCollection(ListView owner) {
				_items = ((System.Windows.Forms.ListView)owner).Items;
			}

			public int Count {
				get { return _items.Count; }
			}

			public ListViewItem this[int index] {
				get { return (ListViewItem)_items[index]; }
			}

			public void Add(ListViewItem item) {
				_items.Add(item);
			}

			public void Insert(int index, ListViewItem item) {
				_items.Insert(index, item);
			}

			public void RemoveAt(int index) {
				_items.RemoveAt(index);
			}

			public void Clear() {
				_items.Clear();
			}
		}
	}
}
