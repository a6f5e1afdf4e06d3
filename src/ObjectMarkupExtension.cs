using System;
using System.Windows.Markup;

namespace Common {
    /// <summary>
    /// 提供对象的MarkupExtension扩展
    /// </summary>
    /// <typeparam name="T">提供的对象类型</typeparam>
    public abstract class ObjectMarkupExtension<T> : MarkupExtension {

        #region override
        /// <summary>
        /// 提供对象，自定义类需要重载这个方法
        /// </summary>
        public abstract T ProvideValue();

        /// <summary>
        ///覆盖对象的ProvideValue方法，实际实现由ProvideValue方法提供
        /// </summary>
        /// <param name="serviceProvider">应用上下文</param>
        /// <returns>对象</returns>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            // The XAML context is dropped; each use yields whatever the parameterless ProvideValue
            // returns.
            return this.ProvideValue();
        }
        #endregion
    }
}
