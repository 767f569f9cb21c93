/*
 * Wraps an AuthenticationSection for the designer and pulls its nested forms and passport objects
 * into the same node. InitializeProperties gives those two nested types default attributes and a
 * category each. AddUnionedObjects adds the nested objects under the keys "forms" and "passport".
 * InitializeCommands registers default child commands for both types.
 */
using System.ComponentModel;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[SelectedImage(typeof(AuthenticationSectionNode))]
	[Image(typeof(AuthenticationSectionNode))]
	public class AuthenticationSectionNode : NakedConfigurationNode<AuthenticationSection>
	{
		public AuthenticationSectionNode()
			: this(new AuthenticationSection())
		{
		}

		public AuthenticationSectionNode(AuthenticationSection data)
			: base(data)
		{
		}

		protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
		{
			// The base setup for the section runs before the nested types get their attributes.
			base.InitializeProperties(propertyAttributeService);

			propertyAttributeService.SetDefaultAttributes(typeof(FormsAuthenticationConfiguration));
			propertyAttributeService.SetDefaultAttributes(typeof(PassportAuthentication));

			// Each category attribute groups one nested object's properties under its own heading,
			// separate from the section's own properties.
			propertyAttributeService.AddAttributeForAllProperties(typeof(FormsAuthenticationConfiguration), new CategoryAttribute("Forms authentication"));
			propertyAttributeService.AddAttributeForAllProperties(typeof(PassportAuthentication), new CategoryAttribute("Passport authentication"));
		}

		protected override void AddUnionedObjects()
		{
			AddUnionedObject("forms", TheObject.Forms);
			AddUnionedObject("passport", TheObject.Passport);
		}

		protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
		{
			commandRegistrar.RegisterDefaultChildCommands(typeof(FormsAuthenticationConfiguration));
			commandRegistrar.RegisterDefaultChildCommands(typeof(PassportAuthentication));
		}
	}
}
