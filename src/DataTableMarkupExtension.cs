/*
 * Base for XAML markup extensions that yield a DataTable. The framework's
 * ProvideValue(IServiceProvider) ignores its context and returns the subclass's parameterless
 * ProvideValue result.
 */
using System;
using System.Data;
using System.Windows.Markup;

namespace Common
{
    /// <summary>
    /// 提供DataTable对象的MarkupExtension扩展
    /// </summary>
    public abstract class DataTableMarkupExtension : MarkupExtension
    {

		/// <summary>
		/// Backing field of Optional, false until a setter runs.
		/// </summary>
		bool optional = false;
		/// <summary>
		/// 提供指示其他值是否能被覆盖的静态值，默认为false
		/// </summary>
		public bool Optional {
			get {
				return this.optional;
			}

			set {
				this.optional = value;
			}
		}

		/// <summary>
		/// 提供DataTable对象，自定义类需要重载这个方法
		/// </summary>
		public abstract DataTable ProvideValue();
		/// <summary>
		/// 覆盖对象的ProvideValue方法，实际实现由ProvideValue方法提供
		/// </summary>
		/// <param name="serviceProvider">应用上下文</param>
		/// <returns>对象</returns>
		public override object ProvideValue(IServiceProvider serviceProvider) {
            return this.ProvideValue();
        }

    }
}
