// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Utility {
	/// <summary>Says that an object goes before or after the object with the given key.</summary>
	public class Ordering {
		public Ordering(string key, OrderPlacement placement) {
			Key = key;
			Placement = placement;
		}

		public string Key { get; }
		public OrderPlacement Placement { get; }
	}
}
