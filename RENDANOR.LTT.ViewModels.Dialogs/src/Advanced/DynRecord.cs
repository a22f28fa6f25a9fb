using System.Collections.ObjectModel;
using System.Dynamic;

namespace RENDANOR.LTT.ViewModels.Advanced
{
    /// <summary>
    /// Rows with dynamic columns, e.g. the error overview: "Error No.", "Error Text" and
    /// "TestStation_0" ... "TestStation_{n-1}" holding each station's DutErrorViewModel.
    /// </summary>
    public class DynRecord : ObservableCollection<ExpandoObject>
    {
    }
}
