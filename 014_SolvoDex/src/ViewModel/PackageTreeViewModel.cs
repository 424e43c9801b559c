using System.Collections.ObjectModel;
using System.Linq;
using SolvoDex.Model;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// The job tree: a view model for each package of the repository, with their jobs and pages.
    /// </summary>
    public class PackageTreeViewModel : ViewModelBase
    {
        public MainWindowViewModel m_mainWindowVM;

        public PackageTreeViewModel(PackageRepository packageRepository, MainWindowViewModel mainWindowVM)
        {
            m_mainWindowVM = mainWindowVM;
            Packages = new ObservableCollection<PackageViewModel>(packageRepository.Packages.Select(package => new PackageViewModel(package, this)));
        }

        public ObservableCollection<PackageViewModel> Packages { get; private set; }

        public void RemoveJob(JobViewModel job)
        {
            foreach (PackageViewModel package in Packages.Where(package => package.FindJobViewModel(job.Job.JobID) == job))
            {
                package.RemoveJob(job.Job);
            }
        }

        /// <summary>
        /// The job a page belongs to; null when no job holds it.
        /// </summary>
        public JobViewModel GetJob(PageViewModel page)
        {
            return Packages.SelectMany(package => package.Jobs).FirstOrDefault(job => job.JobPages.Contains(page));
        }

        protected override void OnDispose()
        {
            foreach (PackageViewModel package in Packages)
            {
                package.Dispose();
            }
        }
    }
}
