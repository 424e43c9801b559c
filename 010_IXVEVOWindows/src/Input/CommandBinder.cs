/*
 * Builds WPF CommandBinding objects that route a command's Executed and CanExecute events to plain
 * delegates or to dependency properties on a target object. Each Bind overload creates a private
 * CommandBinder holding the execute and can-execute members, an optional DependencyObject target
 * and a parameter type, then gives two of its instance handlers to the CommandBinding. At run time
 * the handlers convert the command parameter to that type with CoerceParam, then either invoke the
 * delegate or write or read the dependency property. The can-execute handlers only ever set
 * CanExecute to true and rely on the event's default of false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;

namespace IXVEVO.Windows.Input
{
    class CommandBinder
    {
        /// <summary>
        /// Delegate shapes accepted by the Bind overloads: no parameter, an untyped object
        /// parameter, or a parameter of type T that is converted before the call.
        /// </summary>
        public delegate void CommandExecuteHandler();
        public delegate bool CommandCanExecuteHandler();
        public delegate void CommandExecuteParamHandler(object parameter);
        public delegate bool CommandCanExecuteParamHandler(object parameter);
        public delegate void CommandExecuteTypedHandler<T>(T parameter);
        public delegate bool CommandCanExecuteTypedHandler<T>(T parameter);

        /// <summary>
        /// Object whose dependency properties are set or read; it is null when neither member is a
        /// dependency property.
        /// </summary>
        private DependencyObject target_;
        /// <summary>
        /// Holds either a delegate or a DependencyProperty as object; the handler chosen in Bind
        /// knows which cast to apply.
        /// </summary>
        private object execute_;
        private object canExecute_;
        /// <summary>
        /// Type the command parameter is converted to. It is null for the no-argument execute
        /// overloads, whose handlers never convert.
        /// </summary>
        private Type type_;

        //execute delegate. no arg. no cancollback
        public static CommandBinding Bind(ICommand command,
            CommandExecuteHandler execute)
        {
            CommandBinder handler = new CommandBinder(command, null, execute, null, null);
            return new CommandBinding(command, handler.ExecuteCall);
        }

        //execute delegate. no arg. canexecute delegate. no arg
        public static CommandBinding Bind(ICommand command,
            CommandExecuteHandler execute,
            CommandCanExecuteHandler canExecute)
        {
            CommandBinder handler = new CommandBinder(command, null, execute, canExecute, null);
            return new CommandBinding(command, handler.ExecuteCall, handler.CanExecuteCall);
        }

        //execute delegate. no arg. canexecute dependency property.
        public static CommandBinding Bind(ICommand command,
            CommandExecuteHandler execute,
            DependencyProperty canExecute)
        {
            // The can-execute property is read from the object the execute delegate is bound to,
            // so that delegate must be an instance method on a DependencyObject for CanExecuteProp
            // to have a target.
            CommandBinder handler = new CommandBinder(command, execute.Target, execute, canExecute, null);
            return new CommandBinding(command, handler.ExecuteCall, handler.CanExecuteProp);
        }

        //execute delegate. one arg. no cancollback
        public static CommandBinding Bind(ICommand command,
            CommandExecuteParamHandler execute)
        {
            // With typeof(object), CoerceParam returns any non-null parameter unchanged, since
            // every type is object or derives from it.
            CommandBinder handler = new CommandBinder(command, null, execute, null, typeof(object));
            return new CommandBinding(command, handler.ExecuteFunc);
        }

        //execute delegate. one arg. canexecute delegate. no arg
        public static CommandBinding Bind(ICommand command,
            CommandExecuteParamHandler execute,
            CommandCanExecuteHandler canExecute)
        {
            CommandBinder handler = new CommandBinder(command, null, execute, canExecute, typeof(object));
            return new CommandBinding(command, handler.ExecuteFunc, handler.CanExecuteCall);
        }

        //execute delegate. one arg. canexecute delegate. one arg
        public static CommandBinding Bind(ICommand command,
            CommandExecuteParamHandler execute,
            CommandCanExecuteParamHandler canExecute)
        {
            CommandBinder handler = new CommandBinder(command, null, execute, canExecute, typeof(object));
            return new CommandBinding(command, handler.ExecuteFunc, handler.CanExecuteFunc);
        }

        //execute delegate. one arg. canexecute dependency property.
        public static CommandBinding Bind(ICommand command,
            CommandExecuteParamHandler execute,
            DependencyProperty canExecute)
        {
            CommandBinder handler = new CommandBinder(command, execute.Target, execute, canExecute, typeof(object));
            return new CommandBinding(command, handler.ExecuteFunc, handler.CanExecuteProp);
        }

        //execute delegate. typed arg. no cancollback
        public static CommandBinding Bind<T>(ICommand command,
            CommandExecuteTypedHandler<T> execute)
        {
            // ExecuteFunc converts the command parameter to T before DynamicInvoke, so, for
            // example, a string parameter can reach a handler that takes an enum.
            CommandBinder handler = new CommandBinder(command, null, execute, null, typeof(T));
            return new CommandBinding(command, handler.ExecuteFunc);
        }

        //execute delegate. typed arg. canexecute delegate. no arg
        public static CommandBinding Bind<T>(ICommand command,
            CommandExecuteTypedHandler<T> execute,
            CommandCanExecuteHandler canExecute)
        {
            CommandBinder handler = new CommandBinder(command, null, execute, canExecute, typeof(T));
            return new CommandBinding(command, handler.ExecuteFunc, handler.CanExecuteCall);
        }

        //execute delegate. typed arg. canexecute delegate. typed arg
        public static CommandBinding Bind<T>(ICommand command,
            CommandExecuteTypedHandler<T> execute,
            CommandCanExecuteTypedHandler<T> canExecute)
        {
            CommandBinder handler = new CommandBinder(command, null, execute, canExecute, typeof(T));
            return new CommandBinding(command, handler.ExecuteFunc, handler.CanExecuteFunc);
        }

        //execute delegate. typed arg. canexecute dependency property.
        public static CommandBinding Bind<T>(ICommand command,
            CommandExecuteTypedHandler<T> execute,
            DependencyProperty canExecute)
        {
            CommandBinder handler = new CommandBinder(command, execute.Target, execute, canExecute, typeof(T));
            return new CommandBinding(command, handler.ExecuteFunc, handler.CanExecuteProp);
        }

        //execute dependency property. no cancallback
        public static CommandBinding Bind(ICommand command,
            DependencyProperty execute,
            DependencyObject target)
        {
            // The command parameter, converted to the property's own type, becomes the property's
            // new value on target.
            CommandBinder handler = new CommandBinder(command, target, execute, null, execute.PropertyType);
            return new CommandBinding(command, handler.ExecuteProp);
        }

        //execute dependency property. canexecute delegate. no arg
        public static CommandBinding Bind(ICommand command,
            DependencyProperty execute,
            CommandCanExecuteHandler canExecute)
        {
            // The target comes from the can-execute delegate, so the property is set on the object
            // that delegate is bound to.
            CommandBinder handler = new CommandBinder(command, canExecute.Target, execute, canExecute, execute.PropertyType);
            return new CommandBinding(command, handler.ExecuteProp, handler.CanExecuteCall);
        }
 
        //execute dependency property. canexecute delegate. one arg
        public static CommandBinding Bind(ICommand command,
            DependencyProperty execute,
            CommandCanExecuteParamHandler canExecute)
        {
            CommandBinder handler = new CommandBinder(command, canExecute.Target, execute, canExecute, execute.PropertyType);
            return new CommandBinding(command, handler.ExecuteProp, handler.CanExecuteFunc);
        }

        //execute dependency property. canexecute delegate. typed arg
        public static CommandBinding Bind<T>(ICommand command,
            DependencyProperty execute,
            CommandCanExecuteTypedHandler<T> canExecute)
        {
            // Here typeof(T), not the property type, drives conversion. The same converted value
            // is therefore written to the property and passed to the can-execute delegate.
            CommandBinder handler = new CommandBinder(command, canExecute.Target, execute, canExecute, typeof(T));
            return new CommandBinding(command, handler.ExecuteProp, handler.CanExecuteFunc);
        }

        //execute dependency property. canexecute dependency property.
        public static CommandBinding Bind(ICommand command,
            DependencyProperty execute,
            DependencyProperty canExecute,
            DependencyObject target)
        {
            CommandBinder handler = new CommandBinder(command, target, execute, canExecute, execute.PropertyType);
            return new CommandBinding(command, handler.ExecuteProp, handler.CanExecuteProp);
        }

        /// <summary>
        /// A target that is not a DependencyObject is stored as null.
        /// </summary>
        private CommandBinder(ICommand command, object target, object execute, object canExecute, Type type)
        {
            target_ = target as DependencyObject;
            execute_ = execute;
            canExecute_ = canExecute;
            type_ = type;
        }

        /// <summary>
        /// Calls to this method compile only in DEBUG builds. A property member must be owned by
        /// the target's type and have the parameter type, or Boolean for can-execute. A delegate
        /// member must be bound to the target and take at most one parameter of the parameter type;
        /// for can-execute it must also return Boolean. Two delegate members must share one target.
        /// </summary>
        [Conditional("DEBUG")]
        private static void ValidateBinding(ICommand command, object target, object execute, object canExecute, Type type)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (target!=null&& !(target is DependencyObject))
            {
                throw new ArgumentException("type mismatch", "target");
            }
            DependencyProperty dp;
            Delegate func;
            if(execute is DependencyProperty)
            { dp = execute as DependencyProperty;
            if (target == null)
                {
                    throw new ArgumentNullException("target");
                }
            if (dp.PropertyType != type)
                {
                    throw new ArgumentException("type mismatch", "execute");
                }
            // The owner type must match exactly, so a property declared on a base class of the
            // target's type fails this check.
            if (dp.OwnerType != target.GetType())
                {
                    throw new ArgumentException("type mismatch", "execute");
                }
            }
            else if (execute is Delegate)
            { func = execute as Delegate;
            if (target != null && target != func.Target)
                    {
                        throw new ArgumentException("target mismatch", "execute");
                    }
            switch (func.Method.GetParameters().Length)
                    {
                        case 0:
                            break;
                        case 1:
                            if (func.Method.GetParameters()[0].ParameterType != type)
                            {
                                throw new ArgumentException("type mismatch", "execute");
                            }
                            break;
                        default:
                            throw new ArgumentException("type mismatch", "execute");
                    }
            }
            else
            {
                throw new ArgumentException("type mismatch", "execute");
            }

            if(canExecute is DependencyProperty)
            { dp = canExecute as DependencyProperty;
            if (target == null)
                {
                    throw new ArgumentNullException("target");
                }
            if (dp.PropertyType != typeof(Boolean))
                {
                    throw new ArgumentException("type mismatch", "canExecute");
                }
            if (dp.OwnerType != target.GetType())
                {
                    throw new ArgumentException("type mismatch", "canExecute");
                }
            }
            else if (canExecute is Delegate)
            { func = canExecute as Delegate;
            if (target != null && target != func.Target)
                    {
                        throw new ArgumentException("target mismatch", "execute");
                    }
            if (func.Method.ReturnParameter.ParameterType != typeof(Boolean))
                    {
                        throw new ArgumentException("type mismatch", "canExecute");
                    }
            switch (func.Method.GetParameters().Length)
                    {
                        case 0:
                            break;
                        case 1:
                            if (func.Method.GetParameters()[0].ParameterType != type)
                            {
                                throw new ArgumentException("type mismatch", "canExecute");
                            }
                            break;
                        default:
                            throw new ArgumentException("type mismatch", "canExecute");
                    }
            }
            else
            {
                throw new ArgumentException("type mismatch", "canExecute");
            }

            if (execute is Delegate && canExecute is Delegate && (execute as Delegate).Target != (canExecute as Delegate).Target)
            {
                throw new ArgumentException("target mismatch");
            }
        }

        /// <summary>
        /// Tries conversions in this order: null passes through; an instance of type, a subclass or
        /// an implementer is returned as is; enums are parsed from the parameter's text; a public
        /// constructor taking the parameter's type is called; the type's TypeConverter is used;
        /// finally Convert.ChangeType. Example: for an enum type and the integer 2, ToString gives
        /// "2" and Enum.Parse returns the member whose value is 2.
        /// </summary>
        private static object CoerceParam(object param, Type type)
        {
            if (param == null)
            {
                return null;
            }
            if (param.GetType() == type || param.GetType().IsSubclassOf(type))
            {
                return param;
            }
            if (type.IsAssignableFrom(param.GetType()))
            {
                return param;
            }
            // Enum.Parse throws for text that names no member, so a bad parameter raises an
            // exception from the command handler.
            if (type.IsEnum)
            {
                return Enum.Parse(type, param.ToString());
            }
            ConstructorInfo ci = type.GetConstructor(new Type[] { param.GetType() });
            if (ci != null)
            {
                return ci.Invoke(new object[] { param });
            }
            // Only a TypeConverterAttribute found for the type is used. Its converter is built
            // through a parameterless constructor and consulted only if it accepts the parameter's
            // runtime type; otherwise control falls through.
            TypeConverterAttribute conv = TypeDescriptor.GetAttributes(type)[typeof(TypeConverterAttribute)] as TypeConverterAttribute;
            if (conv != null && !string.IsNullOrEmpty(conv.ConverterTypeName))
            {
                TypeConverter converter = Type.GetType(conv.ConverterTypeName).GetConstructor(Type.EmptyTypes).Invoke(null) as TypeConverter;
                if (converter.CanConvertFrom(param.GetType()))
                {
                    return converter.ConvertFrom(param);
                }
            }
            // Last resort: it throws when the parameter is not IConvertible or cannot be converted
            // to type.
            return Convert.ChangeType(param, type);
        }

        /// <summary>
        /// Used only when execute_ is a parameterless CommandExecuteHandler; the command parameter
        /// is ignored.
        /// </summary>
        private void ExecuteCall(object sender, ExecutedRoutedEventArgs e)
        {
            (execute_ as CommandExecuteHandler)();
        }

        /// <summary>
        /// DynamicInvoke serves both the object and the typed handler shapes. Exceptions from the
        /// handler arrive wrapped in TargetInvocationException.
        /// </summary>
        private void ExecuteFunc(object sender, ExecutedRoutedEventArgs e)
        {
            (execute_ as Delegate).DynamicInvoke(CoerceParam(e.Parameter, type_));
        }

        private void ExecuteProp(object sender, ExecutedRoutedEventArgs e)
        {
            // Assigns the converted parameter to the bound property on target_; SetValue rejects a
            // value that is not valid for the property's type.
            target_.SetValue(execute_ as DependencyProperty, CoerceParam(e.Parameter, type_));
        }

        /// <summary>
        /// Only ever sets true. When the delegate returns false, the event keeps its default of
        /// false and the command stays disabled.
        /// </summary>
        private void CanExecuteCall(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((canExecute_ as CommandCanExecuteHandler)())
            {
                e.CanExecute = true;
            }
        }

        private void CanExecuteFunc(object sender, CanExecuteRoutedEventArgs e)
        {
            // The parameter is coerced the same way as in ExecuteFunc, so a parameter that fails
            // to convert throws here too.
            if ((Boolean)(canExecute_ as Delegate).DynamicInvoke(CoerceParam(e.Parameter, type_)))
            {
                e.CanExecute = true;
            }
        }

        private void CanExecuteProp(object sender, CanExecuteRoutedEventArgs e)
        {
            // The Boolean property is read from target_ on every query, so changing that property
            // changes whether the command is enabled the next time WPF re-queries CanExecute.
            if ((Boolean)target_.GetValue(canExecute_ as DependencyProperty))
            {
                e.CanExecute = true;
            }
        }
    }
}
