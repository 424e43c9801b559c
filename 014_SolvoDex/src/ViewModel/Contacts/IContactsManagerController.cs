/*
 * Commands for each step of a CSV contact import, from start through parsing, reselecting the
 * file, detecting conflicts and importing to end, plus the target server.
 */
using System.Windows.Input;
using SolvoDex.Model;

namespace SolvoDex.ViewModel.Contacts
{
    public interface IContactsManagerController
    {
        ICommand StartCommand { get; }

        ICommand ParseCSVCommand { get; }

        ICommand ReSelectCSVFileCommand { get; }

        ICommand DetectConflictsCommand { get; }

        ICommand ImportCommand { get; }

        ICommand EndCommand { get; }

        ServerConnection Server { get; }
    }
}
