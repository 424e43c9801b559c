/*
 * Debug-only logging helpers and a headered content control that carries toggle state. Every
 * Debugger method has Conditional("DEBUG"), so calls to it are dropped from builds compiled
 * without that symbol. LogAppend and LogFrame write to an attached debugger through
 * System.Diagnostics.Debugger.Log. ToggleHeaderedContent registers a header dock position and
 * reuses the IsChecked and GroupName properties of ToggleButton and RadioButton.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Diagnostics
{
  public static class Debugger
  {
    [Conditional("DEBUG")]
    public static void Log()
    {
    }
    [Conditional("DEBUG")]
    public static void Log(string message)
    {
    }
    [Conditional("DEBUG")]
    public static void Log(string arguments, string message)
    {
    }
    [Conditional("DEBUG")]
    public static void Log(string arguments, string format, params object[] args)
    {
    }

    [Conditional("DEBUG")]
    public static void LogAppend(string message)
    {
      System.Diagnostics.Debugger.Log(0, null, message);
    }

    [Conditional("DEBUG")]
    public static void LogAppend(string format, params object[] args)
    {
      System.Diagnostics.Debugger.Log(0, null, string.Format(format, args));
    }

    [Conditional("DEBUG")]
    internal static void LogFrame(string arguments, string message)
    {
      // Frame 2 skips LogFrame and its direct caller, so the method named is the one that called
      // the caller. Example: arguments "x" and a null message give "Namespace.Type.Method(x)" and
      // a newline.
      var stackFrame = new StackFrame(2);
      var methodBase = stackFrame.GetMethod();
      System.Diagnostics.Debugger.Log(0, null,
        string.Format(arguments == null ?
                      (message == null ? "{0}.{1}()\n" : "{0}.{1}(): {3}\n") :
                      (message == null ? "{0}.{1}({2})\n" : "{0}.{1}({2}): {3}\n"),
                      methodBase.DeclaringType.FullName, methodBase.Name, arguments, message));
    }
  }
}

namespace IXVEVO.Windows.Controls
{
  public partial class ToggleHeaderedContent : HeaderedContentControl
  {
    public static readonly DependencyProperty HeaderPositionProperty;
    public static readonly DependencyProperty IsCheckedProperty;
    public static readonly DependencyProperty GroupNameProperty;

    static ToggleHeaderedContent()
    {
      // Registered without metadata, so HeaderPosition defaults to Dock.Left.
      HeaderPositionProperty = DependencyProperty.Register("HeaderPosition", typeof(Dock), typeof(ToggleHeaderedContent));
      // AddOwner shares the existing property identifiers, so IsChecked and GroupName here are the
      // same properties those controls use, with their metadata.
      IsCheckedProperty = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty.AddOwner(typeof(ToggleHeaderedContent));
      GroupNameProperty = RadioButton.GroupNameProperty.AddOwner(typeof(ToggleHeaderedContent));

      // Overriding the style key makes WPF look up the default theme style keyed by this type
      // instead of HeaderedContentControl's.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleHeaderedContent),
                                               new FrameworkPropertyMetadata(typeof(ToggleHeaderedContent)));
    }

    public Dock HeaderPosition
    {
      get { return (Dock)GetValue(HeaderPositionProperty); }
      set { SetValue(HeaderPositionProperty, value); }
    }

    public bool? IsChecked
    {
      get { return (bool?)GetValue(IsCheckedProperty); }
      set { SetValue(IsCheckedProperty, value); }
    }

    public string GroupName
    {
      get { return (string)GetValue(GroupNameProperty); }
      set { SetValue(GroupNameProperty, value); }
    }
  }
}
