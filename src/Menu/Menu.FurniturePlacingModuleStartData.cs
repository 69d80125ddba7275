/*
 * Plain options handed to FurniturePlacingModule.ActivateMode: the placeable to attach, the
 * construction-site and spawning flags, and whether the structure was picked up.
 */
namespace Menu
{
	public class FurniturePlacingModuleStartData
	{
		public PlaceableObject placeable;

		public bool constructionSite;

		public bool isSpawningObject;

		public bool pickedUp;
	}
}
