/*
 * Selection-list entry where the cable ID is both item and name.
 */
namespace RENDANOR.LTT.ViewModels.Dialogs.TestStationConfig.ItemList
{
    public class CableIdItemList : ItemListBase<string>
    {
        public CableIdItemList(string cableId, bool isNew) : base(cableId, cableId, isNew)
        {
        }
    }
}
