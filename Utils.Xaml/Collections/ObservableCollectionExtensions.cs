namespace Utils.Xaml.Collections
{
	using System.Collections.Specialized;
	using System.Windows.Data;

	/// <summary>
	/// Lets the program's observable collections change on any thread while views are bound to
	/// them.
	/// </summary>
	public static class ObservableCollectionExtensions
	{
		/// <summary>
		/// From now on every observable collection a binding registers is synchronized on itself,
		/// so the dispatcher reads it under the same lock its writers take.
		/// </summary>
		public static void BindObserableCollectionsToDispatcher()
		{
			BindingOperations.CollectionRegistering += (sender, e) =>
			{
				if (e.Collection is INotifyCollectionChanged)
				{
					BindingOperations.EnableCollectionSynchronization(e.Collection, e.Collection);
				}
			};
		}
	}
}
