namespace FalconDemo.ViewModel
{
    /// <summary>
    /// Data context of the PropertyDali window, which the status read creates and shows nothing in.
    /// </summary>
    public class PropertyDaliViewModel :
        ViewModelBase
    {
    }
}
