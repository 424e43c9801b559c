namespace MisaVik.Resources {
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	internal class strings {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal strings() {
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MisaVik.Resources.strings", typeof(strings).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		internal static string STR_ACTIVE_SHEET {
			get {
				return ResourceManager.GetString("STR_ACTIVE_SHEET", resourceCulture);
			}
		}
		
		internal static string STR_ALL_DOCUMENT {
			get {
				return ResourceManager.GetString("STR_ALL_DOCUMENT", resourceCulture);
			}
		}
		
		internal static string STR_ALL_SLIDES {
			get {
				return ResourceManager.GetString("STR_ALL_SLIDES", resourceCulture);
			}
		}
		
		internal static string STR_CURRENT_PAGE {
			get {
				return ResourceManager.GetString("STR_CURRENT_PAGE", resourceCulture);
			}
		}
		
		internal static string STR_CURRENT_SLIDE {
			get {
				return ResourceManager.GetString("STR_CURRENT_SLIDE", resourceCulture);
			}
		}
		
		internal static string STR_ENTIRE_WORKBOOK {
			get {
				return ResourceManager.GetString("STR_ENTIRE_WORKBOOK", resourceCulture);
			}
		}
		
		internal static string STR_ERROR_DRIVER_NAME {
			get {
				return ResourceManager.GetString("STR_ERROR_DRIVER_NAME", resourceCulture);
			}
		}
		
		internal static string STR_ERROR_FAILED_ADD_PAPER {
			get {
				return ResourceManager.GetString("STR_ERROR_FAILED_ADD_PAPER", resourceCulture);
			}
		}
		
		internal static string STR_ERROR_FAILED_OPEN_PRINTER {
			get {
				return ResourceManager.GetString("STR_ERROR_FAILED_OPEN_PRINTER", resourceCulture);
			}
		}
		
		internal static string STR_ERROR_HPIP_NOT_INSTALLED {
			get {
				return ResourceManager.GetString("STR_ERROR_HPIP_NOT_INSTALLED", resourceCulture);
			}
		}
		
		internal static string STR_ERROR_INVALID_PAPER_SIZE_1 {
			get {
				return ResourceManager.GetString("STR_ERROR_INVALID_PAPER_SIZE_1", resourceCulture);
			}
		}
		
		internal static string STR_ERROR_INVALID_PAPER_SIZE_2 {
			get {
				return ResourceManager.GetString("STR_ERROR_INVALID_PAPER_SIZE_2", resourceCulture);
			}
		}
		
		internal static string STR_ERROR_SELECT_PRINTER {
			get {
				return ResourceManager.GetString("STR_ERROR_SELECT_PRINTER", resourceCulture);
			}
		}
		
		internal static string STR_FRAME_SLIDES {
			get {
				return ResourceManager.GetString("STR_FRAME_SLIDES", resourceCulture);
			}
		}
		
		internal static string STR_LANDSCAPE {
			get {
				return ResourceManager.GetString("STR_LANDSCAPE", resourceCulture);
			}
		}
		
		internal static string STR_MORE_OPTIONS_HANDOUT_MASTER_1 {
			get {
				return ResourceManager.GetString("STR_MORE_OPTIONS_HANDOUT_MASTER_1", resourceCulture);
			}
		}
		
		internal static string STR_MORE_OPTIONS_HANDOUT_MASTER_2 {
			get {
				return ResourceManager.GetString("STR_MORE_OPTIONS_HANDOUT_MASTER_2", resourceCulture);
			}
		}
		
		internal static string STR_MORE_OPTIONS_HANDOUT_MASTER_3 {
			get {
				return ResourceManager.GetString("STR_MORE_OPTIONS_HANDOUT_MASTER_3", resourceCulture);
			}
		}
		
		internal static string STR_NO_SELECTED_SLIDES {
			get {
				return ResourceManager.GetString("STR_NO_SELECTED_SLIDES", resourceCulture);
			}
		}
		
		internal static string STR_PAGE_ORIENTATION {
			get {
				return ResourceManager.GetString("STR_PAGE_ORIENTATION", resourceCulture);
			}
		}
		
		internal static string STR_PORTRAIT {
			get {
				return ResourceManager.GetString("STR_PORTRAIT", resourceCulture);
			}
		}
		
		internal static string STR_PRINT {
			get {
				return ResourceManager.GetString("STR_PRINT", resourceCulture);
			}
		}
		
		internal static string STR_PRINT_SELECTION_ONLY {
			get {
				return ResourceManager.GetString("STR_PRINT_SELECTION_ONLY", resourceCulture);
			}
		}
		
		internal static string STR_PRINT_WHAT {
			get {
				return ResourceManager.GetString("STR_PRINT_WHAT", resourceCulture);
			}
		}
		
		internal static string STR_SAVEASPDF_NOT_INSTALLED_1 {
			get {
				return ResourceManager.GetString("STR_SAVEASPDF_NOT_INSTALLED_1", resourceCulture);
			}
		}
		
		internal static string STR_SAVEASPDF_NOT_INSTALLED_2 {
			get {
				return ResourceManager.GetString("STR_SAVEASPDF_NOT_INSTALLED_2", resourceCulture);
			}
		}
		
		internal static string STR_SELECT_PRINTER {
			get {
				return ResourceManager.GetString("STR_SELECT_PRINTER", resourceCulture);
			}
		}
		
		internal static string STR_SELECTED_SLIDES {
			get {
				return ResourceManager.GetString("STR_SELECTED_SLIDES", resourceCulture);
			}
		}
		
		internal static string STR_SLIDES_PER_PAGE {
			get {
				return ResourceManager.GetString("STR_SLIDES_PER_PAGE", resourceCulture);
			}
		}
		
		internal static string STR_USE_HANDOUT_MASTER {
			get {
				return ResourceManager.GetString("STR_USE_HANDOUT_MASTER", resourceCulture);
			}
		}
	}
}
