/*
 * Observable list of test station view models, for binding.
 */
using System.Collections.ObjectModel;
using RENDANOR.LTT.ViewModels.TestStation;

namespace RENDANOR.LTT.ViewModels.Main
{
    public class TestStationCollection : ObservableCollection<TestStationViewModel>
    {
    }
}
