/*
 * Attached WPF properties that compare two values on an element. Changing NewValue or OldValue
 * recomputes Equal on that same object, so a binding or trigger can read the result.
 */
using System.Windows;

namespace Primary.Ext
{
	public class Compare:DependencyObject
	{
		/// <summary>
		/// NewValue and OldValue share one change callback, so Equal is refreshed whichever side
		/// changes.
		/// </summary>
		public static readonly DependencyProperty NewValueProperty = DependencyProperty.RegisterAttached("NewValue", typeof(object), typeof(Compare), new FrameworkPropertyMetadata(OnValueChanged));

		public static readonly DependencyProperty OldValueProperty = DependencyProperty.RegisterAttached("OldValue", typeof(object), typeof(Compare), new FrameworkPropertyMetadata(OnValueChanged));

		/// <summary>
		/// Equal has no callback and keeps its default null until NewValue or OldValue first
		/// changes.
		/// </summary>
		public static readonly DependencyProperty EqualProperty = DependencyProperty.RegisterAttached("Equal", typeof(bool?), typeof(Compare), new PropertyMetadata());

		#region NewValue

		public static object GetNewValue(DependencyObject obj)
		{
			return obj.GetValue(NewValueProperty);
		}

		public static void SetNewValue(DependencyObject obj, object value)
		{
			obj.SetValue(NewValueProperty, value);
		}

		#endregion

		#region OldValue

		public static object GetOldValue(DependencyObject obj)
		{
			return obj.GetValue(OldValueProperty);
		}

		public static void SetOldValue(DependencyObject obj, object value)
		{
			obj.SetValue(OldValueProperty, value);
		}

		#endregion

		#region Equal

		public static bool? GetEqual(DependencyObject obj)
		{
			return (bool?)obj.GetValue(EqualProperty);
		}

		public static void SetEqual(DependencyObject obj, bool? value)
		{
			obj.SetValue(EqualProperty, value);
		}

		#endregion

		/// <summary>
		/// Both values are read back from obj rather than from e, so both sides are always
		/// compared. Equal is true when both are null, false when exactly one is null, and
		/// otherwise follows n.Equals(o). For example, a boxed int 5 against a boxed long 5 gives
		/// false, because Int32.Equals rejects a different type.
		/// </summary>
		private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var n = GetNewValue(obj);
			var o = GetOldValue(obj);
			if (n == null && o == null)
			{
				SetEqual(obj, true);
			}
			else
			{
				if (n!=null)
				{
					if (o!=null)
					{
						if (n.Equals(o))
						{
							SetEqual(obj, true);
						}
						else
						{
							SetEqual(obj, false);
						}
					}
					else
					{
						SetEqual(obj, false);
					}
				}
				else
				{
					SetEqual(obj, false);
				}
			}
		}
	}
}
