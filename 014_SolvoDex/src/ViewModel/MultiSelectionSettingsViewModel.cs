/*
 * Aggregates job-level and page-level print settings over a set of tree items, so that one edit
 * can be pushed to all of them. Each setting keeps a status, an aggregated value and a displayed
 * value. CalculateMultiSelectionSettings maps each item of TargetItems (the selection, or all
 * items under ApplyToAll) to a job and/or page via GetJobAndPage, folds their values with
 * AggregateSetting and assigns the results to the public properties. A setter writes a non-null
 * value into the items only when it differs from the aggregate, so those assignments write nothing
 * back. Selection and job-list changes trigger recalculation, and commands move or delete the
 * selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using TorleTec.Utils;
using SolvoDex.Utils;
using SolvoDex.Model;
using System.Windows;
using System.Windows.Input;

namespace SolvoDex.ViewModel
{
	public class MultiSelectionSettingsViewModel : ViewModelBase
	{
		/// <summary>
		/// Status of one aggregated setting. AggregateSetting treats Default and Empty alike and
		/// turns them into Valid on the first item value. It turns Valid into Different on the
		/// first mismatch, and Different stays until InitializeAggregatedSettingsToEmpty resets it.
		/// ApplyMultiSelectionSettingsToItems copies a setting only while it is Valid.
		/// </summary>
		enum SettingStatus
		{
			Default,	// initial state
			Empty,		// nothing aggregated yet
			Valid,		// all values identical
			Different,	// at least two different values
		}
		
		/// <summary>
		/// Initialized to true, but the constructor sets it to false, so a new instance starts by
		/// targeting only the selected items.
		/// </summary>
		private bool m_applyToAll = true;
		
		/// <summary>
		/// Each setting below uses three fields: its status, the aggregated value folded from the
		/// target items (null once they disagree), and the value shown through the public property,
		/// which a setter can change without touching the items.
		/// </summary>
		private SettingStatus m_accountIdStatus;
		private string m_aggregatedAccountId;
		private string m_accountId;
		
		private SettingStatus m_collateStatus;
		private Nullable<bool> m_aggregatedCollate;
		private Nullable<bool> m_collate;
		
		private SettingStatus m_isReverseOrderStatus;
		private Nullable<bool> m_aggregatedIsReverseOrder;
		private Nullable<bool> m_isReverseOrder;

		private SettingStatus m_paperSourceStatus;
		private PaperSourceViewModel m_aggregatedPaperSource;
		private PaperSourceViewModel m_paperSource;
		
		private SettingStatus m_printSizeStatus;
		private PrintSize m_aggregatedPrintSize;
		private PrintSize m_printSize;
		
		private SettingStatus m_copiesStatus;
		private Nullable<int> m_aggregatedCopies;
		private Nullable<int> m_copies;
		
		private SettingStatus m_printQualityStatus;
		private PrintQualityViewModel m_aggregatedPrintQuality;
		private PrintQualityViewModel m_printQuality;

		private SettingStatus m_RGBColorModeStatus;
		private RGBColorMode m_aggregatedRGBColorMode;
		private RGBColorMode m_RGBColorMode;
		
		private SettingStatus m_autorotationStatus;
		private Nullable<bool> m_aggregatedAutorotation;
		private Nullable<bool> m_autorotation;
		
		private SettingStatus m_rotationStatus;
		private Nullable<int> m_aggregatedRotation;
		private Nullable<int> m_rotation;
		
		private SettingStatus m_clipContentsByMarginsStatus;
		private Nullable<bool> m_aggregatedClipContentsByMargins;
		private Nullable<bool> m_clipContentsByMargins;

		private SettingStatus m_cropmarksStatus;
		private Nullable<bool> m_aggregatedCropmarks;
		private Nullable<bool> m_cropmarks;

		private SettingStatus m_watermarkStatus;
		private Nullable<bool> m_aggregatedWatermark;
		private Nullable<bool> m_watermark;

		/// <summary>
		/// The current selection, observed by SelectedItems_CollectionChanged_Listener; it may hold
		/// jobs and pages at the same time.
		/// </summary>
		private ObservableCollection<ViewModelBase> m_selectedItems;
		/// <summary>
		/// Flat list of every supported job followed by its tree pages, rebuilt as a new collection
		/// by UpdateAllItems; it stays empty until that runs.
		/// </summary>
		private ObservableCollection<ViewModelBase> m_allItems;
		/// <summary>
		/// The job collection passed in by the caller. This class subscribes to its changes and
		/// reads it for navigation and deletion, but never modifies it directly; jobs are removed
		/// through PackageTreeViewModel.RemoveJob.
		/// </summary>
		private ObservableCollection<JobViewModel> m_allJobs;
		
		/// <summary>
		/// Created lazily by the command properties below.
		/// </summary>
		private RelayCommand m_selectNextPageOrJob;
		private RelayCommand m_selectPreviousPageOrJob;

		private ICommand deleteSelectedJobsCommand;
		private ICommand deleteJobsCommand;

		#region Properties
		/// <summary>
		/// Job-level setting: written only to JobViewModel entries of TargetItems, and pages are
		/// skipped. A null value, as assigned when jobs disagree, only clears the displayed value.
		/// Recording the new value as the aggregate keeps a repeated assignment of the same value
		/// from writing to the jobs again.
		/// </summary>
		public string AccountId
		{
			get { return m_accountId; }
			set 
			{
				if((m_aggregatedAccountId != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						if(item is JobViewModel)
						{
                            ((JobViewModel)item).JobSettings.AccountId = value;
						}
					}
				
					m_aggregatedAccountId = value;
				}
			
				m_accountId = value;
				OnPropertyChanged("AccountId");
			}
		}
		
		/// <summary>
		/// Same pattern as AccountId, applied to the jobs' Collate flag; the non-null check ensures
		/// value.Value cannot throw.
		/// </summary>
		public Nullable<bool> Collate
		{
			get { return m_collate; }
			set 
			{
				if(((m_aggregatedCollate != value)) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						if(item is JobViewModel)
						{
							((JobViewModel)item).JobSettings.Collate = value.Value;
						}
					}
				
					m_aggregatedCollate = value;
				}
			
				m_collate = value;
				OnPropertyChanged("Collate");
			}
		}
		
		/// <summary>
		/// Same pattern, stored into IsReverseOrderFromUI as a fresh nullable that holds the chosen
		/// value.
		/// </summary>
		public Nullable<bool> IsReverseOrder
		{
			get { return m_isReverseOrder; }
			set 
			{
				if(((m_aggregatedIsReverseOrder != value)) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						if(item is JobViewModel)
						{
							((JobViewModel)item).JobSettings.IsReverseOrderFromUI = new Nullable<bool>(value.Value);
						}
					}
				
					m_aggregatedIsReverseOrder = value;
				}
				
				m_isReverseOrder = value;
				OnPropertyChanged("IsReverseOrder");
			}
		}
		
        /// <summary>
        /// Page-level setting: GetJobAndPage makes a single-page job stand for its only page, while
        /// a multi-page job yields no page and is skipped, so its pages must be in TargetItems
        /// themselves to be changed. Afterwards the displayed autorotation and rotation are rebuilt
        /// from the pages, and the size and rotation bindings are notified.
        /// </summary>
        public PaperSourceViewModel PaperSource
		{
			get { return m_paperSource; }
			set
			{
				if((m_aggregatedPaperSource != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null)
						{
							targetPage.PageSettings.PaperSource = value;						
						}
					}
				
					m_aggregatedPaperSource = value;
				}	
			
				m_paperSource = value;
				
				ReaggregateAutorotationAndRotation();
				OnPropertyChanged("PaperSource");
				OnPropertyChanged("PrintSizeWidth");
				OnPropertyChanged("PrintSizeHeight");
				OnPropertyChanged("Rotation");
				OnPropertyChanged("Autorotation");
			}
		}
        
		/// <summary>
		/// Same page-level pattern as PaperSource, including the rebuild of autorotation and
		/// rotation.
		/// </summary>
		public PrintSize PrintSize
		{
			get { return m_printSize; }
			set 
			{
				if((m_aggregatedPrintSize != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null)
						{
							targetPage.PageSettings.PrintSize = value;							
						}
					}
				
					m_aggregatedPrintSize = value;
				}	

				m_printSize = value;
				
				ReaggregateAutorotationAndRotation();
				OnPropertyChanged("PrintSize");
				OnPropertyChanged("PrintSizeWidth");
				OnPropertyChanged("PrintSizeHeight");
				OnPropertyChanged("Rotation");
				OnPropertyChanged("Autorotation");
			}
		}

		/// <summary>
		/// Defined only for a single selected page; otherwise the getter returns null. The setter
		/// has no aggregate to compare against, so every non-null value is written to the display
		/// width of each target page.
		/// </summary>
		public Nullable<double> PrintSizeWidth
		{
			get 
			{
				if(IsOnlyOnePageSelected)
				{
					PageViewModel page = GetSelectedPage();
				
					if(page != null && page.PageSettings != null)
					{
						return page.PageSettings.PrintSizeDisplayWidth;
					}
				}
				
				return null;
			}
			set
			{
				if(value != null)
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);
						
						if(targetPage != null)
						{
							targetPage.PageSettings.PrintSizeDisplayWidth = value.Value;						
						}
					}
				}
				ReaggregateAutorotationAndRotation();
				OnPropertyChanged("PrintSizeWidth");
				OnPropertyChanged("PrintSizeHeight");
				OnPropertyChanged("Rotation");
				OnPropertyChanged("Autorotation");
			}
		}
		
		/// <summary>
		/// The getter has no explicit IsOnlyOnePageSelected check, but GetSelectedPage returns null
		/// unless that condition holds, so it behaves like PrintSizeWidth. The setter writes any
		/// non-null value to each target page.
		/// </summary>
		public Nullable<double> PrintSizeHeight
		{
			get 
			{
				PageViewModel page = GetSelectedPage();

				if(page != null && page.PageSettings != null)
				{
					return page.PageSettings.PrintSizeDisplayHeight;
				}
				
				return null;
			}
			set
			{
				if(value != null)
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null)
						{
							targetPage.PageSettings.PrintSizeDisplayHeight = value.Value;						
						}
					}
				}
				
				ReaggregateAutorotationAndRotation();
				OnPropertyChanged("PrintSizeWidth");
				OnPropertyChanged("PrintSizeHeight");
				OnPropertyChanged("Rotation");
				OnPropertyChanged("Autorotation");
			}
		}
        
		/// <summary>
		/// Page-level copy count. After the write, collate is rebuilt from the jobs by
		/// ReaggregateCollate, and the copy-related flags are notified because their getters read
		/// the pages' Copies.
		/// </summary>
		public Nullable<int> Copies
		{
			get { return m_copies; }
			set 
			{
				if(value != null)
				{
					if(m_aggregatedCopies != value)
					{
						foreach(ViewModelBase item in TargetItems)
						{
							JobViewModel targetJob = null;
							PageViewModel targetPage = null;
						
							GetJobAndPage(item, ref targetJob, ref targetPage);

							if(targetPage != null && value != null)
							{
								targetPage.PageSettings.Copies = value.Value;							
							}
						}
					
						m_aggregatedCopies = value;
					}
				}	

				m_copies = value;
				
				ReaggregateCollate();
				OnPropertyChanged("Collate");
				OnPropertyChanged("Copies");
				OnPropertyChanged("IsSomePageSelectedCopied");
				OnPropertyChanged("IsSomePageSelectedAndCopiedOfAMultiPageJob");
			}
		}

		/// <summary>
		/// Same page-level pattern; no other setting is re-read afterwards.
		/// </summary>
		public PrintQualityViewModel PrintQuality
		{
			get { return m_printQuality; }
			set  
			{
				if((m_aggregatedPrintQuality != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null)
						{
							targetPage.PageSettings.PrintQuality = value;							
						}
					}
				
					m_aggregatedPrintQuality = value;
				}	

				m_printQuality = value;
				
				OnPropertyChanged("PrintQuality");
			}
		}
        
        /// <summary>
        /// Same page-level pattern as PrintQuality.
        /// </summary>
        public RGBColorMode RGBColorMode
		{
			get { return m_RGBColorMode; }
			set  
			{
				if((m_aggregatedRGBColorMode != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null)
						{
							targetPage.PageSettings.RGBColorMode = value;							
						}
					}
				
					m_aggregatedRGBColorMode = value;
				}	

				m_RGBColorMode = value;
				
				OnPropertyChanged("RGBColorMode");
			}
		}
        
		/// <summary>
		/// Same page-level pattern. After the write, both autorotation and rotation are rebuilt
		/// from the target pages, so the displayed value can end up different from the one
		/// assigned, for example when the target holds only multi-page jobs.
		/// </summary>
		public Nullable<bool> Autorotation
		{
			get { return m_autorotation; }
			set 
			{
				if((m_aggregatedAutorotation != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null && value != null)
						{
							targetPage.PageSettings.Autorotation = value.Value;							
						}
					}
				
					m_aggregatedAutorotation = value;
				}	

				m_autorotation = value;
				
				ReaggregateAutorotationAndRotation();
				OnPropertyChanged("PrintSizeWidth");
				OnPropertyChanged("PrintSizeHeight");
				OnPropertyChanged("Rotation");
				OnPropertyChanged("Autorotation");
			}
		}

		/// <summary>
		/// Same as Autorotation, applied to the integer rotation value.
		/// </summary>
		public Nullable<int> Rotation
		{
			get { return m_rotation; }
			set 
			{
				if((m_aggregatedRotation != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null && value != null)
						{
							targetPage.PageSettings.Rotation = value.Value;							
						}
					}
				
					m_aggregatedRotation = value;
				}	

				m_rotation = value;
				
				ReaggregateAutorotationAndRotation();
				OnPropertyChanged("PrintSizeWidth");
				OnPropertyChanged("PrintSizeHeight");
				OnPropertyChanged("Rotation");
				OnPropertyChanged("Autorotation");
			}
		}

		/// <summary>
		/// Page-level flag; like the size settings, it also rebuilds autorotation and rotation and
		/// notifies their bindings.
		/// </summary>
		public Nullable<bool> ClipContentsByMargins
		{
			get { return m_clipContentsByMargins; }
			set 
			{
				if((m_aggregatedClipContentsByMargins != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null && value != null)
						{
							targetPage.PageSettings.ClipContentsByMargins = value.Value;						
						}
					}
				
					m_aggregatedClipContentsByMargins = value;
				}	

				m_clipContentsByMargins = value;
				
				ReaggregateAutorotationAndRotation();
				OnPropertyChanged("PrintSizeWidth");
				OnPropertyChanged("PrintSizeHeight");
				OnPropertyChanged("Rotation");
				OnPropertyChanged("Autorotation");
                OnPropertyChanged("ClipContentsByMargins");
			}
		}

		/// <summary>
		/// Page-level flag stored as AddCropmarks; nothing else is re-read.
		/// </summary>
		public Nullable<bool> Cropmarks
		{
			get { return m_cropmarks; }
			set
			{
				if((m_aggregatedCropmarks != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null && value != null)
						{
							targetPage.PageSettings.AddCropmarks = value.Value;							
						}
					}
				
					m_aggregatedCropmarks = value;
				}	

				m_cropmarks = value;
				
				OnPropertyChanged("Cropmarks");
			}
		}

		/// <summary>
		/// Page-level flag stored as AddWatermark; nothing else is re-read.
		/// </summary>
		public Nullable<bool> Watermark
		{
			get { return m_watermark; }
			set 
			{
				if((m_aggregatedWatermark != value) && (value != null))
				{
					foreach(ViewModelBase item in TargetItems)
					{
						JobViewModel targetJob = null;
						PageViewModel targetPage = null;
					
						GetJobAndPage(item, ref targetJob, ref targetPage);

						if(targetPage != null && value != null)
						{
							targetPage.PageSettings.AddWatermark = value.Value;							
						}
					}
				
					m_aggregatedWatermark = value;
				}	

				m_watermark = value;
				
				OnPropertyChanged("Watermark");
			}
		}
		#endregion Properties
		
		#region Constructor(s)
		/// <summary>
		/// Display values and aggregates are reset before any collection is attached. The
		/// selection's handler is hooked before the caller's job list, and ApplyToAll is forced to
		/// false. m_allItems starts empty and is filled by UpdateAllItems on the first job-list
		/// change or on an explicit call.
		/// </summary>
		public MultiSelectionSettingsViewModel(ObservableCollection<JobViewModel> allJobs)
		{
			InitializeDisplaySettingsToDefault();
			InitializeAggregatedSettingsToEmpty();
			
			// select no item yet
			m_selectedItems = new ObservableCollection<ViewModelBase>();
			m_selectedItems.CollectionChanged += SelectedItems_CollectionChanged_Listener;
			
			m_allJobs = allJobs;
			m_allJobs.CollectionChanged += m_allJobs_CollectionChanged;
			
			// multi selection settings have to be applied manually
			m_applyToAll = false;
			
			m_allItems = new ObservableCollection<ViewModelBase>();
		}
		#endregion Constructor(s)
		
		#region Properties
		/// <summary>
		/// The collection that setters write into and recalculation reads: all items under
		/// ApplyToAll, otherwise the selection.
		/// </summary>
		protected ObservableCollection<ViewModelBase> TargetItems
		{
			get
			{
				if(ApplyToAll)
				{
					return m_allItems;
				}
				else
				{
					return m_selectedItems;
				}
			}
		}
		
		/// <summary>
		/// Switching the target recalculates every aggregate from the new collection; assigning the
		/// current value does nothing.
		/// </summary>
		public bool ApplyToAll
		{
			get { return m_applyToAll; }
			set 
			{
				if(value != m_applyToAll)
				{
					m_applyToAll = value;
					CalculateMultiSelectionSettings();
					OnPropertyChanged("ApplyToAll");
				}
			}
		}
		
		/// <summary>
		/// Replacing the collection only raises notifications; the aggregates are not recalculated
		/// here.
		/// </summary>
		public ObservableCollection<ViewModelBase> SelectedItems
		{
			get { return m_selectedItems; }
			set 
			{ 
				m_selectedItems = value; 
				OnPropertyChanged("SelectedItems");
				OnPropertyChanged("SomeItemsSelected");
			}
		}
		
		/// <summary>
		/// False for a null or an empty selection.
		/// </summary>
		public bool SomeItemsSelected
		{
			get
			{
				if(m_selectedItems == null)
				{
					return false;
				}
				return (m_selectedItems.Count() > 0);
			}
		}
		
		/// <summary>
		/// A single-page job counts as both a job and a page, a multi-page job only as a job, and a
		/// page item only as a page. The result is true only for exactly one of each. A lone
		/// single-page job (1, 1) or a multi-page job plus one page (1, 1) qualify; a multi-page
		/// job alone (1, 0), two pages (x, 2) or a page without a job (0, 1) do not.
		/// </summary>
		public bool IsOnlyOnePageSelected
		{
			get
			{
				int jobsCounter = 0;
				int pagesCounter = 0;
				JobViewModel jobVM = null;
			
				foreach(ViewModelBase value in SelectedItems)
				{
					if(value is JobViewModel)
					{
						jobsCounter++;
						jobVM = value as JobViewModel;
						
						if(jobVM.JobPages.Count == 1)
						{
							pagesCounter++;
						}
					}
					else if(value is PageViewModel)
					{
						pagesCounter++;
					}
				}
				
				if(jobsCounter == 1 && pagesCounter == 1)
				{
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Returns true as soon as a second page-like item is seen; single-page jobs and page items
		/// count, multi-page jobs do not. Example: a single-page job plus any page gives true,
		/// while one multi-page job with one page gives false.
		/// </summary>
		public Boolean AreMultiplePagesSelected
		{
			get
			{
				bool onePageAlreadyFound = false;
			
				foreach(ViewModelBase value in SelectedItems)
				{
					if(value is JobViewModel)
					{
						JobViewModel jobVM = value as JobViewModel;
						
						if(jobVM.JobPages.Count == 1)
						{
							if(onePageAlreadyFound)
							{
								return true;
							}
							else
							{
								onePageAlreadyFound = true;
							}
						}
					}
					else if(value is PageViewModel)
					{
						if(onePageAlreadyFound)
						{
							return true;
						}
						else
						{
							onePageAlreadyFound = true;
						}
					}
				}
				
				return false;
			}
		}

		// in this case GetSelectedPageJob()==GetFirstJob()
		public JobViewModel SelectedPageJob
		{
			// Returns NULL if this condition is not met:
			// IsOnlyOnePageSelected
			get { return GetSelectedPageJob(); }
		}

		public PageViewModel SelectedPage
		{
			// Returns NULL if this condition is not met:
			// IsOnlyOnePageSelected
			get { return GetSelectedPage(); }
		}
		
		/// <summary>
		/// False as soon as any selected job has exactly one page. Page items are ignored, so an
		/// empty or pages-only selection gives true.
		/// </summary>
		public bool AreOnlyMultiPageJobsSelected
		{
			get
			{
				bool allJobSelected = true;
			
				foreach(ViewModelBase value in SelectedItems)
				{
					if(value is JobViewModel)
					{
						JobViewModel jobVM = value as JobViewModel;
						
						if(jobVM.JobPages.Count == 1)
						{
							return false;
						}
					}
				}
				
				return allJobSelected;
			}
		}
		
		/// <summary>
		/// Scans TargetItems, not just the selection, and inspects only job entries. It is true
		/// when any page of such a job has more than one copy; page entries are not checked on
		/// their own.
		/// </summary>
		public bool IsSomePageSelectedCopied
		{
			get
			{
				foreach(ViewModelBase value in TargetItems)
				{
					if(value is JobViewModel)
					{
						JobViewModel jobVM = value as JobViewModel;
						
						if(jobVM.JobPages.Count > 0)
						{
							foreach(PageViewModel page in jobVM.JobPages)
							{
								if(page.PageSettings != null && page.PageSettings.Copies > 1)
								{
									return true;
								}
							}
						}
					}
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// A second job entry makes this false. Page entries are compared through
		/// GetSelectedPageJob, which is non-null only while IsOnlyOnePageSelected holds, so a null
		/// result never makes it false. A selection with no jobs and several pages therefore gives
		/// true.
		/// </summary>
		public bool AreAllPagesSelectedFromTheSameJob
		{
			get
			{
				bool itemAlreadySelected = false;
				JobViewModel jobAlreadySelected = null;
				
				foreach(ViewModelBase value in SelectedItems)
				{
					if(value is JobViewModel)
					{
						if(!itemAlreadySelected)
						{
							jobAlreadySelected = value as JobViewModel;
							itemAlreadySelected = true;
						}
						else
						{
							return false;
						}
					}
					else if(value is PageViewModel)
					{
						if(itemAlreadySelected)
						{
							JobViewModel job = GetSelectedPageJob();
							if(job != null && !job.Equals(jobAlreadySelected))
							{
								return false;
							}
						}
						else
						{
							itemAlreadySelected = true;
							jobAlreadySelected = GetSelectedPageJob();
						}
					}
				}
				
				return true;
			}
		}
		
		/// <summary>
		/// Looks only at page entries of TargetItems that are also marked selected and have more
		/// than one copy, and asks the package tree for the owning job. It is true when that job
		/// has more than one page.
		/// </summary>
		public bool IsSomePageSelectedAndCopiedOfAMultiPageJob
		{
			get
			{
				foreach(ViewModelBase value in TargetItems)
				{
					if(value is PageViewModel)
					{
						PageViewModel page = value as PageViewModel;
						
						if(page.IsSelected && 
						   page.PageSettings != null && 
						   page.PageSettings.Copies > 1)
						{
							JobViewModel job = page.MainWindowVm.PackageTreeViewModel.GetJob(page);
							
							if(job.JobPages.Count > 1)
							{
								return true;
							}
						}
					}
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Linear search for the selected page's job in m_allJobs. It returns 0 when no single page
		/// is selected and m_allJobs.Count when the job is not in the list; a job at position 2
		/// gives 2.
		/// </summary>
		public int SelectedJobIndex
		{
			get
			{
				int index = 0;
				JobViewModel job = GetSelectedPageJob();
				
				if(job != null)
				{
					for(; (index < m_allJobs.Count) && (!m_allJobs[index].Equals(job)); index++);
				}
				
				return index;
			}
		}
		#endregion Properties
		
		#region Events, Listeners
		/// <summary>
		/// Forwards the change kind and the new items, so additions are folded into the existing
		/// aggregates while other changes trigger a full rescan; a Move makes
		/// CalculateMultiSelectionSettings throw.
		/// </summary>
		private void SelectedItems_CollectionChanged_Listener(object sender, NotifyCollectionChangedEventArgs e)
		{
			// select possibly more or less JobViewModel objects
			OnPropertyChanged("SelectedItems");
			
			// recalculate multiselection member variables
			CalculateMultiSelectionSettings(e.Action, e.NewItems);
		}

		/// <summary>
		/// New jobs and all their pages receive the current Valid settings before m_allItems is
		/// rebuilt, so the recalculation that UpdateAllItems runs under ApplyToAll sees the applied
		/// values. Only Add is handled this way; other changes just rebuild the list.
		/// </summary>
		private void m_allJobs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// apply multiselect settings to new items
			if(ApplyToAll && e.Action == NotifyCollectionChangedAction.Add)
			{
				List<ViewModelBase> newItems = new List<ViewModelBase>();
				foreach(JobViewModel job in e.NewItems)
				{
					newItems.Add(job);
					foreach(PageViewModel page in job.JobPages)
					{
						newItems.Add(page);
					}
				}
				ApplyMultiSelectionSettingsToItems(newItems);
			}
			
			// re-build list of all items (mainly there for PageViewModels, to avoid rebuilding every time)
			// could only be removed if the PackageTreeView directly listened to the change of allJobs and/or the allJobs.pages
			UpdateAllItems();
		}
		#endregion Events, Listeners
		
		#region Methods
		/// <summary>
		/// Resets the displayed values: collate and reverse order show false, all others null. The
		/// statuses set here are replaced by Empty when the constructor calls
		/// InitializeAggregatedSettingsToEmpty next.
		/// </summary>
		private void InitializeDisplaySettingsToDefault()
		{
			m_accountIdStatus = SettingStatus.Default;
			m_accountId = null;

			m_collateStatus = SettingStatus.Default;
			m_collate = false;

			m_isReverseOrderStatus = SettingStatus.Default;
			m_isReverseOrder = false;

			m_paperSourceStatus = SettingStatus.Default;
			m_paperSource = null;

			m_printSizeStatus = SettingStatus.Default;
			m_printSize = null;

			m_copiesStatus = SettingStatus.Default;
			m_copies = null;

			m_printQualityStatus = SettingStatus.Default;
			m_printQuality = null;

			m_RGBColorModeStatus = SettingStatus.Default;
			m_RGBColorMode = null;

			m_autorotationStatus = SettingStatus.Default;
			m_autorotation = null;

			m_rotationStatus = SettingStatus.Default;
			m_rotation = null;

			m_clipContentsByMarginsStatus = SettingStatus.Default;
			m_clipContentsByMargins = null;
            
			m_cropmarksStatus = SettingStatus.Default;
			m_cropmarks = null;

			m_watermarkStatus = SettingStatus.Default;
			m_watermark = null;
		}
		
		/// <summary>
		/// Starts a fresh fold: every status becomes Empty and every aggregate becomes null, except
		/// collate and reverse order, which become false. With no job among the items, these two
		/// therefore show false rather than null.
		/// </summary>
		private void InitializeAggregatedSettingsToEmpty()
		{
			m_accountIdStatus = SettingStatus.Empty;
			m_aggregatedAccountId = null;

			m_collateStatus = SettingStatus.Empty;
			m_aggregatedCollate = false;

			m_isReverseOrderStatus = SettingStatus.Empty;
			m_aggregatedIsReverseOrder = false;

			m_paperSourceStatus = SettingStatus.Empty;
			m_aggregatedPaperSource = null;

			m_printSizeStatus = SettingStatus.Empty;
			m_aggregatedPrintSize = null;

			m_copiesStatus = SettingStatus.Empty;
			m_aggregatedCopies = null;

			m_printQualityStatus = SettingStatus.Empty;
			m_aggregatedPrintQuality = null;

			m_RGBColorModeStatus = SettingStatus.Empty;
			m_aggregatedRGBColorMode = null;

			m_autorotationStatus = SettingStatus.Empty;
			m_aggregatedAutorotation = null;

			m_rotationStatus = SettingStatus.Empty;
			m_aggregatedRotation = null;

			m_clipContentsByMarginsStatus = SettingStatus.Empty;
			m_aggregatedClipContentsByMargins = null;

			m_cropmarksStatus = SettingStatus.Empty;
			m_aggregatedCropmarks = null;

			m_watermarkStatus = SettingStatus.Empty;
			m_aggregatedWatermark = null;
		}

		/// <summary>
		/// Same as the PaperSource setter, but always over m_allItems regardless of ApplyToAll; the
		/// later rebuild of autorotation and rotation still reads TargetItems.
		/// </summary>
		public void ApplyPaperSourceToAllPages(PaperSourceViewModel papersource)
		{
			if((m_aggregatedPaperSource != papersource) && (papersource != null))
			{
				foreach(ViewModelBase item in m_allItems)
				{
					JobViewModel targetJob = null;
					PageViewModel targetPage = null;
				
					GetJobAndPage(item, ref targetJob, ref targetPage);
	
					if(targetPage != null)
					{
						targetPage.PageSettings.PaperSource = papersource;						
					}
				}
			
				m_aggregatedPaperSource = papersource;
			}	
		
			m_paperSource = papersource;
			
			ReaggregateAutorotationAndRotation();
			OnPropertyChanged("PaperSource");
			OnPropertyChanged("PrintSizeWidth");
			OnPropertyChanged("PrintSizeHeight");
			OnPropertyChanged("Rotation");
			OnPropertyChanged("Autorotation");
		}

		/// <summary>
		/// Builds a new collection rather than clearing the old one. Jobs whose file is not
		/// supported are left out together with their pages, and pages come from PagesForTreeview
		/// rather than JobPages. Recalculation follows only under ApplyToAll, since otherwise the
		/// target is the selection.
		/// </summary>
		public void UpdateAllItems()
		{
			m_allItems = new ObservableCollection<ViewModelBase>();
			
			foreach(JobViewModel job in m_allJobs)
			{
				if(job.IsFileNotSupported == false)
				{
					m_allItems.Add(job);
					
					if(job.PagesForTreeview != null)
					{
						foreach(PageViewModel page in job.PagesForTreeview)
						{
							m_allItems.Add(page);
						}
					}
				}
			}
			
			// with the actual subject, update settings if needed
			if(ApplyToAll)
			{
				CalculateMultiSelectionSettings();
			}
		}
			
		/// <summary>
		/// A job always sets jobVM and also sets pageVM when it has exactly one page; a page sets
		/// only pageVM and leaves jobVM as passed in. Callers reset both to null for each item,
		/// because the ref arguments would otherwise carry the previous item's values. Any other
		/// item type throws InvalidCastException, which aborts the calling loop.
		/// </summary>
		private void GetJobAndPage(ViewModelBase item, ref JobViewModel jobVM, ref PageViewModel pageVM)
		{
			if(item is JobViewModel)
			{
				jobVM = (JobViewModel)item;
				
				if(jobVM.JobPages.Count == 1)
				{
					pageVM = jobVM.JobPages.First();
				}
			}
			else if(item is PageViewModel)
			{
				pageVM = (PageViewModel)item;
			}
			else
			{
				throw new InvalidCastException("Cannot convert selected item to job or page.");
			}
		}

		/// <summary>
		/// Folds one value into a struct setting. Default or Empty takes the value and becomes
		/// Valid; Valid stays Valid on an equal value and otherwise becomes Different with a null
		/// aggregate; Different ignores further values. Example for collate over true, true, false:
		/// Valid true, then Valid true, then Different null.
		/// </summary>
		private void AggregateSetting<SettingType>(SettingType itemSetting, ref SettingStatus settingStatus, ref Nullable<SettingType> aggregatedSetting) where SettingType : struct
		{
			switch(settingStatus)
			{
				case SettingStatus.Default:
				case SettingStatus.Empty:
					settingStatus = SettingStatus.Valid;
					aggregatedSetting = new Nullable<SettingType>(itemSetting);
					break;
					
		 		case SettingStatus.Valid:
					if(aggregatedSetting == null || (!aggregatedSetting.Equals(itemSetting)))
					{
						settingStatus = SettingStatus.Different;
						aggregatedSetting = null;
					}
					break;	
				
				default:
					break;
			}
		}
		
		/// <summary>
		/// Reference-type variant, where the first value may be null and still gives Valid. Two
		/// nulls stay Valid, null against non-null in either order gives Different, and non-null
		/// values are compared with the type's Equals.
		/// </summary>
		private void AggregateSetting<SettingType>(SettingType itemSetting, ref SettingStatus settingStatus, ref SettingType aggregatedSetting) where SettingType : class
		{
			switch(settingStatus)
			{
				case SettingStatus.Default:
				case SettingStatus.Empty:
					settingStatus = SettingStatus.Valid;
					aggregatedSetting = itemSetting;
					break;
					
		 		case SettingStatus.Valid:
					if((aggregatedSetting == null && itemSetting != null) || (aggregatedSetting != null && !aggregatedSetting.Equals(itemSetting)))
					{
						settingStatus = SettingStatus.Different;
						aggregatedSetting = null;
					}
					break;	
				
				default:
					break;
			}
		}
	
		/// <summary>
		/// Full recomputation over TargetItems, used when the target itself changes.
		/// </summary>
		public void CalculateMultiSelectionSettings()
		{
			CalculateMultiSelectionSettings(NotifyCollectionChangedAction.Reset, null);
		}
		
		/// <summary>
		/// Remove, Replace and Reset clear every aggregate and rescan all of TargetItems. Add folds
		/// only the added items into the current aggregates, which is enough because a fold can
		/// only keep Valid or narrow it to Different. Any other action, such as Move, throws
		/// InvalidOperationException.
		/// </summary>
		private void CalculateMultiSelectionSettings(NotifyCollectionChangedAction action, IList newItems)
		{
			IList items;
			
			switch(action)
			{
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Reset:
					items = TargetItems;
					InitializeAggregatedSettingsToEmpty();					
					break;
				case NotifyCollectionChangedAction.Add:
					items = newItems;
					break;
			
				default:
					throw new InvalidOperationException("Invalid collection change action");
			}

			
			foreach(ViewModelBase item in items)
			{
				JobViewModel jobVM = null;
				PageViewModel pageVM = null;

				GetJobAndPage(item, ref jobVM, ref pageVM);

				// Job-level settings come only from job entries; a job whose reverse-order flag is
				// null does not take part in that fold.
				if(jobVM != null && jobVM.JobSettings != null)
				{
					AggregateSetting<string>(jobVM.JobSettings.AccountId, ref m_accountIdStatus, ref m_aggregatedAccountId);
					AggregateSetting<bool>(jobVM.JobSettings.Collate, ref m_collateStatus, ref m_aggregatedCollate);
					if(jobVM.JobSettings.IsReverseOrderFromUI != null)
					{
						AggregateSetting<bool>(jobVM.JobSettings.IsReverseOrderFromUI.Value, ref m_isReverseOrderStatus, ref m_aggregatedIsReverseOrder);
					}
				}
					
				// For a multi-page job pageVM stays null, so page settings come only from its
				// separate page entries.
				if(pageVM != null && pageVM.PageSettings != null)
				{
					AggregateSetting<PaperSourceViewModel>(pageVM.PageSettings.PaperSource, ref m_paperSourceStatus, ref m_aggregatedPaperSource);
					AggregateSetting<PrintSize>(pageVM.PageSettings.PrintSize, ref m_printSizeStatus, ref m_aggregatedPrintSize);
					AggregateSetting<int>(pageVM.PageSettings.Copies, ref m_copiesStatus, ref m_aggregatedCopies);
					AggregateSetting<PrintQualityViewModel>(pageVM.PageSettings.PrintQuality, ref m_printQualityStatus, ref m_aggregatedPrintQuality);
					AggregateSetting<RGBColorMode>(pageVM.PageSettings.RGBColorMode, ref m_RGBColorModeStatus, ref m_aggregatedRGBColorMode);
					AggregateSetting<bool>(pageVM.PageSettings.Autorotation, ref m_autorotationStatus, ref m_aggregatedAutorotation);
					AggregateSetting<int>(pageVM.PageSettings.Rotation, ref m_rotationStatus, ref m_aggregatedRotation);
					AggregateSetting<bool>(pageVM.PageSettings.ClipContentsByMargins, ref m_clipContentsByMarginsStatus, ref m_aggregatedClipContentsByMargins);
					AggregateSetting<bool>(pageVM.PageSettings.AddCropmarks, ref m_cropmarksStatus, ref m_aggregatedCropmarks);
					AggregateSetting<bool>(pageVM.PageSettings.AddWatermark, ref m_watermarkStatus, ref m_aggregatedWatermark);
				}
			}
			
			// Update ViewModel properties
			AccountId = m_aggregatedAccountId;
			// These assignments, like the AccountId one above, update the displayed values and
			// raise notifications. Since each value equals its aggregate, the setters write
			// nothing to the items, although several of them rebuild autorotation, rotation or
			// collate again along the way.
			Collate = m_aggregatedCollate;
			IsReverseOrder = m_aggregatedIsReverseOrder;
			PaperSource = m_aggregatedPaperSource;
			PrintSize = m_aggregatedPrintSize;
			Copies = m_aggregatedCopies;
			PrintQuality = m_aggregatedPrintQuality;
			RGBColorMode = m_aggregatedRGBColorMode;
			Autorotation = m_aggregatedAutorotation;
			Rotation = m_aggregatedRotation;
			ClipContentsByMargins = m_aggregatedClipContentsByMargins;
			Cropmarks = m_aggregatedCropmarks;
			Watermark = m_aggregatedWatermark;
			
			// Flags derived from the selection have no backing fields, so they are notified here
			// after every recalculation.
			OnPropertyChanged("IsOnlyOnePageSelected");
			OnPropertyChanged("AreMultiplePagesSelected");
			OnPropertyChanged("SelectedPageJob");
			OnPropertyChanged("SelectedPage");
			OnPropertyChanged("AreOnlyMultiPageJobsSelected");
			OnPropertyChanged("IsSomePageSelectedCopied");
			OnPropertyChanged("IsSomePageSelectedAndCopiedOfAMultiPageJob");
			OnPropertyChanged("AreAllPagesSelectedFromTheSameJob");
			OnPropertyChanged("SomeItemsSelected");
		}
		
		/// <summary>
		/// Rebuilds only autorotation and rotation from the pages of TargetItems and copies the
		/// aggregates to the displayed values without raising notifications; the calling setters
		/// notify afterwards.
		/// </summary>
		private void ReaggregateAutorotationAndRotation()
		{
			// Reset aggregated variables to default
			m_autorotationStatus = SettingStatus.Empty;
			m_autorotation = null;
			
			m_rotationStatus = SettingStatus.Empty;
			m_rotation = null;
			
			// Recalculate autorotation and rotation
			foreach(ViewModelBase item in TargetItems)
			{
				JobViewModel jobVM = null;
				PageViewModel pageVM = null;
			
				GetJobAndPage(item, ref jobVM, ref pageVM);
				
				if(pageVM != null && pageVM.PageSettings != null)
				{
					PageSettingsViewModel pageSettingsVM = pageVM.PageSettings;
					
					AggregateSetting<bool>(pageSettingsVM.Autorotation, ref m_autorotationStatus, ref m_aggregatedAutorotation);
					AggregateSetting<int>(pageSettingsVM.Rotation, ref m_rotationStatus, ref m_aggregatedRotation);
				}
			}

			// Update ViewModel properties
			m_autorotation = m_aggregatedAutorotation;
			m_rotation = m_aggregatedRotation;
		}
		
		/// <summary>
		/// Rebuilds collate from the jobs of TargetItems after a copy change; the Copies setter
		/// raises the Collate notification.
		/// </summary>
		private void ReaggregateCollate()
		{
			// Reset aggregated variables to default
			m_collateStatus = SettingStatus.Empty;
			m_collate = null;
			
			// Recalculate Collate
			foreach(ViewModelBase item in TargetItems)
			{
				JobViewModel jobVM = null;
				PageViewModel pageVM = null;
			
				GetJobAndPage(item, ref jobVM, ref pageVM);
				
				if(jobVM != null && jobVM.JobSettings != null)
				{
					AggregateSetting<bool>(jobVM.JobSettings.Collate, ref m_collateStatus, ref m_aggregatedCollate);
				}
			}

			// Update ViewModel properties
			m_collate = m_aggregatedCollate;
		}
		#endregion Methods
		
		#region Overloaded Methods	
		/// <summary>
		/// Returns null unless IsOnlyOnePageSelected holds. Otherwise the first match in selection
		/// order wins, either the page of a single-page job or a page entry, while multi-page jobs
		/// are skipped. Example: the selection [multi-page job, its page 3] returns page 3.
		/// </summary>
		public PageViewModel GetSelectedPage()
		{
			if(IsOnlyOnePageSelected)
			{
				foreach(ViewModelBase value in SelectedItems)
				{
					if(value is JobViewModel)
					{
						JobViewModel jobVM = value as JobViewModel;
						
						if(jobVM.JobPages.Count == 1)
						{
							return jobVM.JobPages.First();
						}
					}
					if(value is PageViewModel)
					{
						return value as PageViewModel;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first job in the selection, and only while IsOnlyOnePageSelected holds. With
		/// a multi-page job and one page selected, that is the multi-page job.
		/// </summary>
		public JobViewModel GetSelectedPageJob()
		{
			if(IsOnlyOnePageSelected)
			{
				foreach(ViewModelBase value in SelectedItems)
				{
					if(value is JobViewModel)
					{
						return value as JobViewModel;
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Like GetSelectedPageJob, but without the single-page condition.
		/// </summary>
		public JobViewModel GetFirstJob()
		{
			foreach(ViewModelBase value in SelectedItems)
			{
				if(value is JobViewModel)
				{
					return value as JobViewModel;
				}
			}
			
			return null;
		}
		#endregion Overloaded Methods
		
		#region Apply To All or Selected Items
		/// <summary>
		/// Writes only settings whose status is Valid, so values on which the items disagreed are
		/// left alone. Job entries receive job settings only and page entries page settings only,
		/// so a single-page job's page changes only if it is in the list itself. The values written
		/// are the displayed ones.
		/// </summary>
		public void ApplyMultiSelectionSettingsToItems(IList items)
		{
			foreach(object item in items)
			{
				if(item is JobViewModel)
				{
					JobViewModel jobVM = item as JobViewModel;
					
					if(jobVM.JobSettings != null)
					{
						if(m_accountIdStatus == SettingStatus.Valid)
						{
							jobVM.JobSettings.AccountId = AccountId;
						}	
						
						if(m_collateStatus == SettingStatus.Valid)
						{
							jobVM.JobSettings.Collate = Collate.Value;
						}	
						
						if(m_isReverseOrderStatus == SettingStatus.Valid)
						{
							jobVM.JobSettings.IsReverseOrderFromUI = new Nullable<bool>(IsReverseOrder.Value);
						}	
					}
				}
				else if(item is PageViewModel)
				{
					PageViewModel pageVM = item as PageViewModel;
					
					if(pageVM.PageSettings != null)
					{
						if(m_paperSourceStatus == SettingStatus.Valid)
						{
							pageVM.PageSettings.PaperSource = PaperSource;
						}
						
						if(m_printSizeStatus == SettingStatus.Valid)
						{
							pageVM.PageSettings.PrintSize = PrintSize;
							
							// For a custom size the explicit dimensions are copied as well. This
							// happens only when one page is selected, because PrintSizeWidth and
							// PrintSizeHeight are null otherwise.
							if(m_printSize.Type == PrintSize.EType.CUSTOM && PrintSizeWidth != null && PrintSizeHeight != null)
							{
								pageVM.PageSettings.PrintSizeDisplayWidth = PrintSizeWidth.Value;
								pageVM.PageSettings.PrintSizeDisplayHeight = PrintSizeHeight.Value;
							}
						}
						
						if(m_copiesStatus == SettingStatus.Valid)
						{
							pageVM.PageSettings.Copies = Copies.Value;
						}
						
						if(m_printQualityStatus == SettingStatus.Valid)
						{
							pageVM.PageSettings.PrintQuality = PrintQuality;
						}

						if(m_RGBColorModeStatus == SettingStatus.Valid)
						{
							pageVM.PageSettings.RGBColorMode = RGBColorMode;
						}
						
						// Rotation is copied only when autorotation is Valid and off, and it is
						// written before the autorotation flag.
						if(m_rotationStatus == SettingStatus.Valid &&
						   m_autorotationStatus == SettingStatus.Valid &&
                           m_autorotation == false)
						{
								pageVM.PageSettings.Rotation = Rotation.Value;
						}
						
						if(m_autorotationStatus == SettingStatus.Valid)
						{
							pageVM.PageSettings.Autorotation = Autorotation.Value;
						}

						if(m_clipContentsByMarginsStatus == SettingStatus.Valid)
						{
							pageVM.PageSettings.ClipContentsByMargins = ClipContentsByMargins.Value;
						}

						if(m_cropmarksStatus == SettingStatus.Valid)
						{
							pageVM.PageSettings.AddCropmarks = Cropmarks.Value;
						}

						if(m_watermarkStatus == SettingStatus.Valid)
						{
							pageVM.PageSettings.AddWatermark = Watermark.Value;
						}
					}
				}
			}
		}
		#endregion Apply To All Items
		
		#region Commands
		/// <summary>
		/// Created once on first access and then reused.
		/// </summary>
		public ICommand SelectNextPageOrJobCommand
		{	
			get
			{
				if(m_selectNextPageOrJob == null)
				{
					m_selectNextPageOrJob = new RelayCommand(param => SelectNextPageOrJob());
				}
				
				return m_selectNextPageOrJob;
			}
		}

		/// <summary>
		/// Needs a single selected page with its job in the selection. Page numbers are treated as
		/// 1-based: the page numbered one higher is chosen if it exists, otherwise the selection
		/// moves to the next job in m_allJobs. Example: page 3 of a three-page job fails 3 &lt; 3
		/// and moves on. Each Remove and Add raises a selection change and so a recalculation.
		/// </summary>
		private void SelectNextPageOrJob()
		{
			int selectedJobIndex = SelectedJobIndex;
			JobViewModel selectedJob = GetSelectedPageJob();
			PageViewModel selectedPage = GetSelectedPage();
			
			if(selectedJob == null || selectedPage == null)
			{
				   return;
			}

			IEnumerable<PageViewModel> getNextPage = selectedJob.JobPages.Where(x => x.PageNumber == (selectedPage.PageNumber + 1));

			if(selectedPage.PageNumber < selectedJob.JobPages.Count() && getNextPage.Count() == 1)
			{
				PageViewModel nextPage = getNextPage.Single();
				SelectedItems.Remove(selectedPage);
				SelectedItems.Add(nextPage);
				selectedPage.IsSelected = false;
				nextPage.IsSelected = true;
			}
			else if(selectedJobIndex + 1 < m_allJobs.Count)
			{
				// A single-page job's page was never a separate entry, so only a multi-page job's
				// page is removed. The next job brings its first page along when it has several
				// pages.
				JobViewModel nextJob = m_allJobs[selectedJobIndex + 1];

				if(selectedJob.JobPages.Count > 1)
				{
					SelectedItems.Remove(selectedPage);
				}
				SelectedItems.Remove(selectedJob);
				SelectedItems.Add(nextJob);

				if(nextJob.JobPages.Count > 1)
				{
					PageViewModel page = nextJob.JobPages.First();
					page.IsSelected = true;
					SelectedItems.Add(page);
				}

				selectedPage.IsSelected = false;
				selectedJob.IsSelected = false;
				nextJob.IsSelected = true;
			}
		}

		public ICommand SelectPreviousPageOrJobCommand
		{	
			get
			{
				if(m_selectPreviousPageOrJob == null)
				{
					m_selectPreviousPageOrJob = new RelayCommand(param => SelectPreviousPageOrJob());
				}
				
				return m_selectPreviousPageOrJob;
			}
		}

		/// <summary>
		/// Mirror of SelectNextPageOrJob: moves to the page numbered one lower, or to the previous
		/// job with its last page selected when it has several. It does nothing on the first page
		/// of the first job.
		/// </summary>
		private void SelectPreviousPageOrJob()
		{
			int selectedJobIndex = SelectedJobIndex;
			JobViewModel selectedJob = GetSelectedPageJob();
			PageViewModel selectedPage = GetSelectedPage();
			
			if(selectedJob == null || selectedPage == null)
			{
				   return;
			}

			IEnumerable<PageViewModel> getPreviousPage = selectedJob.JobPages.Where(x => x.PageNumber == selectedPage.PageNumber - 1);
			
			if(selectedPage.PageNumber > 1 && getPreviousPage.Count() == 1)
			{
				PageViewModel previousPage = getPreviousPage.Single();
				SelectedItems.Remove(selectedPage);
				SelectedItems.Add(previousPage);
				selectedPage.IsSelected = false;
				previousPage.IsSelected = true;
			}
			else if(selectedJobIndex > 0)
			{
				JobViewModel previousJob = m_allJobs[selectedJobIndex - 1];

				if(selectedJob.JobPages.Count > 1)
				{
					SelectedItems.Remove(selectedPage);
				}
				SelectedItems.Remove(selectedJob);
				SelectedItems.Add(previousJob);

				if(previousJob.JobPages.Count > 1)
				{
					PageViewModel page = previousJob.JobPages.Last();
					SelectedItems.Add(page);
					page.IsSelected = true;
				}

				selectedPage.IsSelected = false;
				selectedJob.IsSelected = false;
				previousJob.IsSelected = true;
			}
		}

		/// <summary>
		/// Created once. The parameter is expected to be the PackageTreeViewModel, and execution is
		/// gated by CanDeleteSelectedJobs.
		/// </summary>
		public ICommand DeleteSelectedJobsCommand
		{
			get
			{
				if(deleteSelectedJobsCommand == null)
				{
					deleteSelectedJobsCommand = new RelayCommand(param => DeleteSelectedJobs(param as PackageTreeViewModel),
															     param => CanDeleteSelectedJobs());
				}
				
				return deleteSelectedJobsCommand;
			}
		}
		
		/// <summary>
		/// False for an empty selection. A selected multi-page job can be deleted only while every
		/// one of its pages is marked selected; page entries alone never block, so a pages-only
		/// selection gives true.
		/// </summary>
		public bool CanDeleteSelectedJobs()
		{
			if(SelectedItems.Count > 0)
			{
				foreach(ViewModelBase value in SelectedItems)
				{
					if(value is JobViewModel)
					{
						JobViewModel jobVM = value as JobViewModel;
						
						if(jobVM.JobPages.Count > 1)
						{
							foreach(PageViewModel page in jobVM.JobPages)
							{
								if(!page.IsSelected)
								{
									return false;
								}
							}
						}
					} 
				}
				
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Asks for confirmation and stops on Cancel. It then selects a neighbouring job before
		/// removing the deleted jobs from the selection and from the tree.
		/// </summary>
		private void DeleteSelectedJobs(PackageTreeViewModel packageTreeViewModel)
		{
			// The application name read from the configuration becomes the message box caption.
			string appName = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
			MessageBoxButton deleteMessageBoxButton = MessageBoxButton.OKCancel;
			MessageBoxImage deleteMessageBoxImage = MessageBoxImage.Question;
			
			List<JobViewModel> selectedJobs = new List<JobViewModel>();
			
			foreach(ViewModelBase value in SelectedItems)
			{
				if(value is JobViewModel)
				{
					JobViewModel job = value as JobViewModel;
					selectedJobs.Add(job);
				}
			}

			string messageText	= null;
			if(selectedJobs.Count == 1)
			{
				// The single-job text receives the job name, and the multi-job text receives the
				// count.
				messageText = string.Format(Constants.getLiteralString("litRemoveFromList"), selectedJobs.First().JobName);
			}
			else
			{
				messageText = string.Format(Constants.getLiteralString("litMultiRemoveFromList"), selectedJobs.Count.ToString());
			}
			
			MessageBoxResult result = MessageBox.Show(messageText,
                                                   appName,
                                                   deleteMessageBoxButton,
                                                   deleteMessageBoxImage);
			
			if(result == MessageBoxResult.Cancel)
			{
				return;
			}

			int selectedJobIndex = -1;
			// The neighbour is derived from the first selected job in selection order. Example
			// with jobs [A, B, C]: deleting B gives minIndex 1 and selects A; deleting A selects
			// B; deleting all three selects nothing, because 3 is not greater than 3.
			int minIndex = selectedJobs.Count > 0 ? m_allJobs.IndexOf(selectedJobs.First()) : -1;
			
			// check if first element of the list
			if(minIndex == 0 && m_allJobs.Count > selectedJobs.Count)
			{
				selectedJobIndex = 1;
			}
			else if(minIndex > 0)
			{
				selectedJobIndex = minIndex - 1;
			}

			if(selectedJobIndex >= 0)
			{
				JobViewModel selectedJob = m_allJobs[selectedJobIndex];
				selectedJob.IsSelected = true;
				SelectedItems.Add(selectedJob);
				// A multi-page neighbour is selected with all its pages, which keeps
				// CanDeleteSelectedJobs true for it.
				if(selectedJob.JobPages.Count > 1)
				{
					foreach(PageViewModel page in selectedJob.JobPages)
					{
						page.IsSelected = true;
						SelectedItems.Add(page);
					}
				}
			}

			// Each deleted job and its pages leave the selection before RemoveJob is called.
			foreach(JobViewModel job in selectedJobs)
			{
				SelectedItems.Remove(job);
				foreach(PageViewModel page in job.JobPages)
				{
					SelectedItems.Remove(page);
				}
				packageTreeViewModel.RemoveJob(job);
			}
		}
		
		/// <summary>
		/// Created once; the parameter is expected to be the PackageTreeViewModel.
		/// </summary>
		public ICommand DeleteJobsCommand
		{
			get
			{
				if(deleteJobsCommand == null)
				{
					deleteJobsCommand = new RelayCommand(param => DeleteJobs(param as PackageTreeViewModel));
				}
				
				return deleteJobsCommand;
			}
		}
		
		/// <summary>
		/// Does nothing when the parameter is not a PackageTreeViewModel. Otherwise it clears every
		/// job and its pages from the selection and removes each job through the tree.
		/// </summary>
		private void DeleteJobs(PackageTreeViewModel packageTreeViewModel)
		{
			if(packageTreeViewModel != null)
			{
				foreach(JobViewModel job in m_allJobs)
				{
					SelectedItems.Remove(job);
					foreach(PageViewModel page in job.JobPages)
					{
						SelectedItems.Remove(page);
					}
					packageTreeViewModel.RemoveJob(job);
				}
			}
		}
		#endregion Commands
	}
}
