using Microsoft.VisualStudio.Extensibility.UI;

namespace MiroTro;

/// <summary>
/// Wizard dialog. Its view is the embedded resource WizardWindowContent.xaml, and its data
/// context is the <see cref="DataBinding"/> view model.
/// </summary>
internal class WizardWindowContent : RemoteUserControl
{
    public WizardWindowContent(DataBinding dataBinding)
        : base(dataContext: dataBinding)
    {
    }
}
