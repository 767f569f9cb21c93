/*
 * Wraps another UITypeEditor so that it can also be used while the property grid is showing an
 * EnvironmentalOverride. Each call goes to the wrapped editor first. If that throws
 * InvalidCastException and the context's Instance is an EnvironmentalOverride, the call is
 * repeated once with a WrappedContext whose Instance is the override's ParentNode. Every other
 * context member still comes from the original context. Painting and the drop-down resizing flag
 * are passed straight through with no retry.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    public class WrappedEditor : UITypeEditor
    {
        private UITypeEditor _actualEditor;

        public WrappedEditor(UITypeEditor actualEditor)
        {
            _actualEditor = actualEditor;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The retry sits outside the try block, so a second InvalidCastException from the
            // wrapped editor reaches the caller.
            try
            {
                return _actualEditor.GetEditStyle(context);
            }
            catch(InvalidCastException)
            {
                EnvironmentalOverride envOverride = context.Instance as EnvironmentalOverride;
                if (envOverride != null)
                {
                    return _actualEditor.GetEditStyle(new WrappedContext(context, envOverride.ParentNode));
                }
                // When there is no override to fall back to, the edit style is reported as None,
                // so the grid offers no editing UI for the value.
                return System.Drawing.Design.UITypeEditorEditStyle.None;
            }
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            try
            {
                return _actualEditor.GetPaintValueSupported(context);
            }
            catch(InvalidCastException)
            {
                EnvironmentalOverride envOverride = context.Instance as EnvironmentalOverride;
                if (envOverride != null)
                {
                    return _actualEditor.GetPaintValueSupported(new WrappedContext(context, envOverride.ParentNode));
                }
                // Likewise, value painting is reported as unsupported when the instance is not an
                // override.
                return false;
            }
        }

        public override bool IsDropDownResizable
        {
            get
            {
                return _actualEditor.IsDropDownResizable;
            }
        }

        public override void PaintValue(System.Drawing.Design.PaintValueEventArgs e)
        {
            _actualEditor.PaintValue(e);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                return _actualEditor.EditValue(context, provider, value);
            }
            catch (InvalidCastException)
            {
                EnvironmentalOverride envOverride = context.Instance as EnvironmentalOverride;
                if (envOverride != null)
                {
                    return _actualEditor.EditValue(new WrappedContext(context, envOverride.ParentNode), provider, value);
                }
                // Null is returned as the edited value when the instance is not an override.
                return null;
            }
        }

        /// <summary>
        /// Forwards every ITypeDescriptorContext and IServiceProvider member to the real context
        /// except Instance, which reports the replacement object. The wrapped editor therefore sees
        /// the parent node, while change notifications and service lookups still go to the original
        /// context.
        /// </summary>
        private class WrappedContext : ITypeDescriptorContext
        {
            private ITypeDescriptorContext _actual;
            private Object _replacedInstance;

            public WrappedContext(ITypeDescriptorContext actual, object replacedInstance)
            {
                _actual = actual;
                _replacedInstance = replacedInstance;
            }

            #region ITypeDescriptorContext Members

            public IContainer Container
            {
                get { return _actual.Container; }
            }

            public object Instance
            {
                get { return _replacedInstance; }
            }

            public void OnComponentChanged()
            {
                _actual.OnComponentChanged();
            }

            public bool OnComponentChanging()
            {
                return _actual.OnComponentChanging();
            }

            public PropertyDescriptor PropertyDescriptor
            {
                get { return _actual.PropertyDescriptor; }
            }

            #endregion


            #region IServiceProvider Members

            public object GetService(Type serviceType)
            {
                return _actual.GetService(serviceType);
            }

            #endregion

        }

    }
}
