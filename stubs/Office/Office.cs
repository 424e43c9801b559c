// Stands in for the Office core interop types (Microsoft.Office.Core) that the Outlook add-in
// calls: the host's record of the add-in, the ribbon interface, the command bars of a context
// menu and the Office UI language.
using System.Collections;
using System.Collections.Generic;
using stdole;

namespace Microsoft.Office.Core
{
	public interface IRibbonExtensibility
	{
		string GetCustomUI(string RibbonID);
	}

	/// <summary>The host's record of a connected add-in, handed to it on connection.</summary>
	public class COMAddIn
	{
	}

	public enum MsoControlType
	{
		msoControlButton
	}

	public enum MsoAppLanguageID
	{
		msoLanguageIDUI
	}

	/// <summary>The UI language that Office shows, taken from the user's when the host starts.</summary>
	public class LanguageSettings
	{
		private readonly int m_uiLanguage;

		internal LanguageSettings(int uiLanguage)
		{
			m_uiLanguage = uiLanguage;
		}

		public int get_LanguageID(MsoAppLanguageID Id)
		{
			return m_uiLanguage;
		}
	}

	/// <summary>A menu: its controls in the order shown.</summary>
	public class CommandBar
	{
		internal CommandBar()
		{
			Controls = new CommandBarControls(this);
		}

		public CommandBarControls Controls { get; private set; }
	}

	public class CommandBarControls : IEnumerable<CommandBarControl>
	{
		private readonly CommandBar m_parent;
		internal readonly List<CommandBarControl> m_controls = new List<CommandBarControl>();

		internal CommandBarControls(CommandBar parent)
		{
			m_parent = parent;
		}

		public int Count
		{
			get { return m_controls.Count; }
		}

		/// <summary>Adds a control at the end of the menu; only buttons are made.</summary>
		public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
		{
			CommandBarControl control = new CommandBarButton(m_parent);
			m_controls.Add(control);
			return control;
		}

		public IEnumerator<CommandBarControl> GetEnumerator()
		{
			return m_controls.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class CommandBarControl
	{
		private readonly CommandBar m_parent;

		internal CommandBarControl(CommandBar parent)
		{
			m_parent = parent;
		}

		public string Caption { get; set; }

		public void Delete(object Temporary = null)
		{
			m_parent.Controls.m_controls.Remove(this);
		}

		/// <summary>Does what clicking the control does.</summary>
		public virtual void Execute()
		{
		}
	}

	public delegate void CommandBarButtonClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public class CommandBarButton : CommandBarControl
	{
		internal CommandBarButton(CommandBar parent) : base(parent)
		{
		}

		public IPictureDisp Picture { get; set; }

		public event CommandBarButtonClickEventHandler Click;

		public override void Execute()
		{
			bool cancelDefault = false;
			if (Click != null)
			{
				Click(this, ref cancelDefault);
			}
		}
	}
}
