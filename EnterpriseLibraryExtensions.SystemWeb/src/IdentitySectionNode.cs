/*
 * Wraps an IdentitySection and replaces its plain Password property with a Password-typed one. The
 * section's own Password is hidden from the property grid. A private PasswordProperty adapter,
 * unioned under "_password", shows a Password value instead. Whenever that value is set, the
 * adapter writes its Value back to the section.
 */
using System.ComponentModel;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using EnterpriseLibraryExtensions.PasswordParameter;
using EnterpriseLibraryExtensions.Protection;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Protectable("system.web/identity")]
	[Image(typeof(IdentitySectionNode))]
	[SelectedImage(typeof(IdentitySectionNode))]
	public class IdentitySectionNode : NakedConfigurationNode<IdentitySection>
	{
		public IdentitySectionNode()
			: this(new IdentitySection())
		{
		}

		public IdentitySectionNode(IdentitySection data)
			: base(data)
		{
		}

		protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
		{
			// The adapter's attributes and the hiding of the raw property are set before the base
			// call.
			propertyAttributeService.SetDefaultAttributes(typeof(PasswordProperty));
			propertyAttributeService.AddAttributeForProperty(typeof(IdentitySection), "Password",
				new BrowsableAttribute(false));
			base.InitializeProperties(propertyAttributeService);
		}

		protected override void AddUnionedObjects()
		{
			AddUnionedObject("_password", new PasswordProperty(TheObject));
		}

		#region pop password property hack
		private class PasswordProperty
		{
			private Password m_password;
			private IdentitySection m_identitySection;

			public PasswordProperty(IdentitySection identitySection)
			{
				m_identitySection = identitySection;
				// The Password object is built once from the section's current password, so later
				// changes made directly on the section are not reflected here.
				m_password = new Password(m_identitySection.Password);
			}

			public Password Password
			{
				get
				{
					return m_password;
				}

				set
				{
					m_password = value;
					m_identitySection.Password = m_password.Value;
				}
			}
		}
		#endregion
	}
}
