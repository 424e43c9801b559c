/*
 * Three IValueConverter implementations for WPF bindings. One returns its input unchanged in both
 * directions, one maps between a bool and a single enum value given as the converter parameter,
 * and one forwards each direction to delegates supplied by the caller. The enum converter uses one
 * routine for Convert and ConvertBack and picks the mapping from the target type, so the enum may
 * sit on either side of the binding. Where no sensible value exists, these converters return
 * Binding.DoNothing so the binding leaves the other side unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace IXVEVO.Windows.Data
{
  /// <summary>
  /// Converter class that passes nullable values through unchanged
  /// </summary>
  public class NullableValueConverter : IValueConverter
  {
    #region IValueConverter Members
    /// <summary>
    /// Convert method
    /// </summary>
    /// <param name="value">Source value</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">NA</param>
    /// <param name="culture">NA</param>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }

    /// <summary>
    /// Convert back method
    /// </summary>
    /// <param name="value">Source value</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">NA</param>
    /// <param name="culture">NA</param>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }
    #endregion
  }

  public class EnumToBooleanConverter : IValueConverter
  {
    /// <summary>
    /// Enum value, or text parsed to one, that is written to an enum target when the bool is false,
    /// null or unset. Left null, it makes a non-nullable enum target keep its current value.
    /// </summary>
    public object DefaultValue { get; set; }

    #region IValueConverter Members
    /// <summary>
    /// Convert method
    /// </summary>
    /// <param name="value">Source value</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">NA</param>
    /// <param name="culture">NA</param>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return ConvertGuessDirection(value, targetType, parameter, culture);
    }

    /// <summary>
    /// Convert back method
    /// </summary>
    /// <param name="value">Source value</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">NA</param>
    /// <param name="culture">NA</param>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return ConvertGuessDirection(value, targetType, parameter, culture);
    }

    /// <summary>
    /// Nullable&lt;T&gt; is unwrapped first, so a bool? IsChecked target or an enum? property is
    /// handled like its plain type. The parameter is required, and any target other than an enum or
    /// a bool throws InvalidOperationException.
    /// </summary>
    object ConvertGuessDirection(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var nullable = targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>);
      var destinationType = nullable ? System.Nullable.GetUnderlyingType(targetType) : targetType;
      if (parameter == null)
        throw new ArgumentNullException();
      if (destinationType.IsEnum)
        return BoolToEnum(value, destinationType, nullable, parameter, culture);
      else if (destinationType == typeof(bool))
        return EnumToBool(value, destinationType, nullable, parameter, culture);
      else
        throw new InvalidOperationException();
    }

    object BoolToEnum(object value, Type targetType, bool nullable, object parameter, System.Globalization.CultureInfo culture)
    {
      // Example: with parameter "Blue" and an enum target, true gives "Blue", which is not of the
      // target type and is parsed to the member Blue; false gives DefaultValue. The cast requires
      // value to be a bool.
      var newValue = value == null || value == DependencyProperty.UnsetValue || (bool)value == false ? DefaultValue : parameter;
      if (newValue != DependencyProperty.UnsetValue &&
          newValue != Binding.DoNothing)
      {
        if (newValue == null)
          newValue = nullable ? null : Binding.DoNothing;
        else if (!targetType.IsAssignableFrom(newValue.GetType()))
          newValue = Enum.Parse(targetType, newValue.ToString());
      }
      return newValue;
    }

    object EnumToBool(object value, Type targetType, bool nullable, object parameter, System.Globalization.CultureInfo culture)
    {
      object newValue;
      // Values of the same runtime type are compared directly. An enum on either side has the
      // other side converted with Enum.Parse, which throws ArgumentException for a name the enum
      // lacks. Anything else is compared as text, culture-invariantly. Example: value Blue of an
      // enum with parameter "Blue" gives true.
      if (value == null)
        newValue = nullable ? null : Binding.DoNothing;
      else if (value.GetType() == parameter.GetType())
        newValue = value.Equals(parameter);
      else if (value is Enum)
        newValue = value.Equals(Enum.Parse(value.GetType(), parameter.ToString()));
      else if (parameter is Enum)
        newValue = Enum.Parse(parameter.GetType(), value.ToString()).Equals(parameter);
      else
        newValue = string.Compare(value.ToString(), parameter.ToString(), StringComparison.InvariantCulture) == 0;
      return newValue;
    }
    #endregion
  }

  public class CallbackConverter : IValueConverter
  {
    Func<object, Type, object, System.Globalization.CultureInfo, object> forward_;
    Func<object, Type, object, System.Globalization.CultureInfo, object> reverse_;

    public CallbackConverter(Func<object, Type, object, System.Globalization.CultureInfo, object> forward,
                             Func<object, Type, object, System.Globalization.CultureInfo, object> reverse)
    {
      this.forward_ = forward;
      this.reverse_ = reverse;
    }

    /// <summary>
    /// OneWay sets only the forward delegate, OneWayToSource only the reverse one, and TwoWay uses
    /// convert for both; OneTime and Default throw ArgumentException.
    /// </summary>
    public CallbackConverter(Func<object, Type, object, System.Globalization.CultureInfo, object> convert,
                             BindingMode mode)
    {
      switch(mode)
      {
        case BindingMode.OneWay:
          this.forward_ = convert; break;
        case BindingMode.OneWayToSource:
          this.reverse_ = convert; break;
        case BindingMode.TwoWay:
          this.forward_ = convert;
          this.reverse_ = convert; 
          break;
        default:
          throw new ArgumentException();
      }
    }

    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // A direction with no delegate returns Binding.DoNothing, so the binding leaves that side
      // untouched.
      if (forward_ == null)
        return Binding.DoNothing;
      else
        return forward_(value, targetType, parameter, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (reverse_ == null)
        return Binding.DoNothing;
      else
        return reverse_(value, targetType, parameter, culture);
    }
    #endregion
  }
}
