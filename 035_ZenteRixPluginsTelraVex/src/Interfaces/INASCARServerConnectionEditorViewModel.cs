/*
 * Binding surface for the connection editor: editable connection fields, four file paths, a
 * read-only flag for unfilled fields, and commands.
 */
namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    using Api.Presentation;
    using Api.Presentation.Commands;

    internal interface INASCARServerConnectionEditorViewModel
    {
        string Server { get; set; }
        string FriendlyName { get; set; }
        bool AutoRecordEnabled { get; set; }
        string CredentialsFilePath { get; set; }
        string CAFilePath { get; set; }
        string CertFilePath { get; set; }
        string KeyFilePath { get; set; }

        bool EmptyFieldsPresent { get; }
        INASCARServerConnection SelectedConnection { get; set; }

        /// <summary>
        /// There is one select command for each file path property, plus OKCommand to confirm.
        /// </summary>
        DelegateCommand SelectCredentialsFilePathCommand { get; }
        DelegateCommand SelectCAFilePathCommand { get; }
        DelegateCommand SelectKeyFilePathCommand { get; }
        DelegateCommand SelectCertFilePathCommand { get; }
        DelegateCommand OKCommand { get; }
    }
}
