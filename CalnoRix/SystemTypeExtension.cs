using System;
using System.Windows.Markup;

namespace CalnoRix
{
    /// <summary>
    /// MarkupExtension 클래스
    /// </summary>
    public class SystemTypeExtension : MarkupExtension
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public SystemTypeExtension()
        {
            this.parameter = null;
        }

        /// <summary>
        /// Int parameter
        /// </summary>
        public Int32 Int
        {
            // All four setters write the same field, so when several are given in XAML the last
            // one assigned wins.
            set { this.parameter = value; }
        }

        /// <summary>
        /// Double parameter
        /// </summary>
        public Double Double
        {
            set { this.parameter = value; }
        }

        /// <summary>
        /// Float parameter
        /// </summary>
        public Single Float
        {
            set { this.parameter = value; }
        }

        /// <summary>
        /// Boolean parameter
        /// </summary>
        public Boolean Bool
        {
            set { this.parameter = value; }
        }

        /// <summary>
        /// Provide value
        /// </summary>
        /// <param name="serviceProvider">IServiceProvider</param>
        /// <returns>Object</returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns the boxed typed value, or null when no setter was used.
            return this.parameter;
        }

        /// <summary>
        /// Parameter
        /// </summary>
        private Object parameter;
    } // end of class
} // end of namespace
