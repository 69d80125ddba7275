/*
 * Holds the slots of the injected title layout: prefab injectors for each button and the logo
 * image, which TitleState fills in and the connector reads buttons from.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleStateInjectedLayout : MonoBehaviour
{
    public InjectPrefab seeOtherGamesButtonPrefab;
    public InjectPrefab removeAdsButtonPrefab;
    public InjectPrefab rateusButtonPrefab;
    public InjectPrefab restorePurchasesButtonPrefab;
    public InjectPrefab facebookButtonPrefab;
    public InjectPrefab logoWithPlayButtonPrefab;
    public InjectPrefab playButtonPrefab;
    public InjectPrefab privacyPolicyButtonPrefab;
    public Image logoImage;
}
