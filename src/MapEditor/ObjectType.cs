/*
 * Six map object categories, CITIES through RESOURCES, with values 0 to 5.
 */
namespace MapEditor
{
	public enum ObjectType
	{
		CITIES,
		ARMIES,
		MINES,
		PLACES,
		ENVIRONMENT,
		RESOURCES
	}
}
