/*
 * A category tab for either a CatalogTypes or a PlaceableTypes category. Each Init overload stores
 * its category, loads the sprite from the matching manager and reports that category when clicked.
 * SetClicked and SetUnclicked toggle an optional highlight object that marks the selected tab.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using Structure;


namespace Menu
{
    public class CategoryItem : MonoBehaviour
    {
        #region PublicFields

        public Image image;
        public Button button;

        public GameObject clickedObject;

        public PlaceableTypes placeableType;

        #endregion

        #region PrivateFields

        private CatalogTypes type;

        #endregion

        #region PublicMethods

        public void Init(CatalogTypes type, Action<CatalogTypes> clickAction)
        {
            this.type = type;

            image.sprite = Manager.Get<CatalogManager>().GetSpriteForCategory(type);

            image.preserveAspect = true;

            image.type = Image.Type.Simple;

            // A missing sprite falls back to CatalogManager's debug color; the PlaceableTypes
            // overload has no such fallback.
            if(image.sprite == null)
            {
                image.color = Manager.Get<CatalogManager>().GetDebugColor(type);
            }

            button.onClick.AddListener(delegate ()
            {
                clickAction(type);
            });
        }

        public void Init(PlaceableTypes type, Action<PlaceableTypes> clickAction)
        {
            this.placeableType = type;

            image.sprite = Manager.Get<PassiveResourceGeneratorsManager>().GetSpriteForCategory(type);

            image.preserveAspect = true;

            image.type = Image.Type.Simple;

            button.onClick.AddListener(delegate ()
            {
                // The listener reads the public placeableType field when clicked, so a later
                // change to that field changes what is reported. The CatalogTypes overload instead
                // captures its parameter.
                clickAction(placeableType);
            });
        }


            public void SetClicked()
        {
            // clickedObject is optional, and without it selection is simply not shown.
            if(clickedObject == null) { return; }

            clickedObject.SetActive(true);
        }

        public void SetUnclicked()
        {
            if (clickedObject == null) { return; }

            clickedObject.SetActive(false);
        }

        #endregion
    }
}
