namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
	/// <summary>
	/// Defines an interface that can be used to translate a source object's property names into the names of properties used in the overriding object.
	/// </summary>
	public interface IOverriddenPropertyNameProvider
	{
		/// <summary>
		/// Translates a source property name into the matching property name or key on the
		/// overriding object.
		/// </summary>
		string GetOverriddenPropertyName(string propertyName);
		string GetOverriddenPropertyKey(string propertyName);
	}
}
