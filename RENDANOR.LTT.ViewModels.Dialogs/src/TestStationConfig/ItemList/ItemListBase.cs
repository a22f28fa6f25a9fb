namespace RENDANOR.LTT.ViewModels.Dialogs.TestStationConfig.ItemList
{
    /// <summary>
    /// An entry of a selection list: the item, its name and whether it was added by a scan.
    /// </summary>
    public class ItemListBase<T>
    {
        public ItemListBase(T item, string itemName, bool isNew)
        {
            Item = item;
            ItemName = itemName;
            IsNew = isNew;
        }

        public T Item { get; }
        public string ItemName { get; }
        public bool IsNew { get; }
    }
}
