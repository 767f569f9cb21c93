// Stand-in for the configuration editor's design-time API (not the editor itself): the type
// picker and the editors the parts name.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design
{
    /// <summary>
    /// Edits a Type with the type picker, offering the types of the property's BaseType.
    /// </summary>
    public class TypeSelectorEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            BaseTypeAttribute baseType = context.PropertyDescriptor.Attributes[typeof(BaseTypeAttribute)] as BaseTypeAttribute;
            using (TypeSelectorUI selector = baseType == null
                ? new TypeSelectorUI(value as Type, typeof(object))
                : new TypeSelectorUI(value as Type, baseType.BaseType, baseType.TypeSelectorIncludes))
            {
                IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                DialogResult result = editorService != null ? editorService.ShowDialog(selector) : selector.ShowDialog();
                return result == DialogResult.OK ? selector.SelectedType : value;
            }
        }
    }

    /// <summary>
    /// Names the editor of a reference to another node; this stand-in edits nothing with it.
    /// </summary>
    public class ReferenceEditor : UITypeEditor
    {
    }

    /// <summary>
    /// A dialog listing the loaded classes that derive from or implement the base type.
    /// </summary>
    public class TypeSelectorUI : Form
    {
        private readonly ListBox typeList = new ListBox();

        public TypeSelectorUI(Type currentType, Type baseType)
            : this(currentType, baseType, TypeSelectorIncludes.None)
        {
        }

        public TypeSelectorUI(Type currentType, Type baseType, TypeSelectorIncludes includes)
        {
            Text = "Type Selector - " + baseType.FullName;
            Width = 600;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;
            typeList.Dock = DockStyle.Fill;
            typeList.Sorted = true;
            // Only NonpublicTypes is honoured here, and abstract classes and interfaces are always
            // left out. The library's selector adds them when AbstractTypes or Interfaces is set.
            foreach (Type type in FindTypes(baseType, (includes & TypeSelectorIncludes.NonpublicTypes) != 0))
            {
                typeList.Items.Add(type.AssemblyQualifiedName);
            }
            if (currentType != null)
            {
                typeList.SelectedItem = currentType.AssemblyQualifiedName;
            }
            typeList.DoubleClick += delegate { Choose(); };

            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Right;
            ok.Click += delegate { Choose(); };
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.Dock = DockStyle.Right;
            cancel.DialogResult = DialogResult.Cancel;
            Panel buttons = new Panel();
            buttons.Height = 30;
            buttons.Dock = DockStyle.Bottom;
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(typeList);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        public Type SelectedType { get; private set; }

        private void Choose()
        {
            if (typeList.SelectedItem != null)
            {
                SelectedType = Type.GetType((string)typeList.SelectedItem);
                DialogResult = DialogResult.OK;
            }
        }

        private static List<Type> FindTypes(Type baseType, bool nonpublic)
        {
            List<Type> found = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && type.IsClass && !type.IsAbstract && baseType.IsAssignableFrom(type)
                        && (nonpublic || type.IsPublic || type.IsNestedPublic))
                    {
                        found.Add(type);
                    }
                }
            }
            return found;
        }
    }
}
