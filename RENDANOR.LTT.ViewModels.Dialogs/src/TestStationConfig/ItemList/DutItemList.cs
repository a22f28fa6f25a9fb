/*
 * Selection-list entry for a DUT; its name is taken from DUT.Name once, at construction.
 */
using RENDANOR.LTT.Model.EF;

namespace RENDANOR.LTT.ViewModels.Dialogs.TestStationConfig.ItemList
{
    public class DutItemList : ItemListBase<DUT>
    {
        public DutItemList(DUT dut, bool isNew) : base(dut, dut.Name, isNew)
        {
        }
    }
}
