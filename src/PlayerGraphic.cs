/*
 * Applies skin materials to a player model split into head, torso and legs, each with an opaque
 * layer and an alpha overlay layer. The renderers are collected into per-part lists on the first
 * SetSkin call, and each SetSkin call assigns a skin's two materials to one part or to all three.
 * NextSkin, NextHead, NextBody and NextLegs step separate indices, so the parts can come from
 * different skins fetched from SkinManager. After every change, the torso's second material slot
 * is refreshed from the legs.
 */
using System.Collections.Generic;
using Skins;
using UnityEngine;

public class PlayerGraphic : MonoBehaviour
{
    public Skin.Gender currentGender;
    public int skinIndex;
    /// <summary>
    /// Per-part skin indices used by NextHead, NextBody and NextLegs. NextSkin resets all three to
    /// skinIndex.
    /// </summary>
    private int headIndex;
    private int bodyIndex;
    private int legsIndex;
    public Transform graphicRoot;
    public GameObject wholeBody;
    public GameObject leftArm;
    public GameObject rightArm;
    public GameObject leftHand;
    public GameObject rightHand;
    public GameObject leftItem;
    public GameObject rightItem;
    public GameObject torso;
    public GameObject leftLeg;
    public GameObject rightLeg;
    public GameObject leftFoot;
    public GameObject rightFoot;
    public GameObject head;
    public GameObject headOverlay;
    public GameObject leftArmOverlay;
    public GameObject rightArmOverlay;
    public GameObject leftHandOverlay;
    public GameObject rightHandOverlay;
    public GameObject torsoOverlay;
    public GameObject leftLegOverlay;
    public GameObject rightLegOverlay;
    public GameObject leftFootOverlay;
    public GameObject rightFootOverlay;
    public GameObject toolRightParent;
    public GameObject toolLeftParent;
    private Dictionary<BodyPart, List<Renderer>> opaqueRenderers;
    private Dictionary<BodyPart, List<Renderer>> alphaRenderers;
    private Renderer torsoRenderer;
    private Renderer torsoOverlayRenderer;
    private Renderer legsRenderer;
    /// <summary>
    /// Set once SetRenderers has run. Every SetSkin checks it first, but GetMaterial,
    /// GetAlphaMaterial and GetCurrentTexture do not, so a SetSkin call has to come before them.
    /// </summary>
    private bool renderersSet;

    public enum BodyPart
    {
        Head,
        Torso,
        Legs
    }

    private void SetRenderers()
    {
        opaqueRenderers = new Dictionary<BodyPart, List<Renderer>>();
        opaqueRenderers.Add(BodyPart.Head, new List<Renderer>
        {
            head.GetComponent<Renderer>()
        });
        opaqueRenderers.Add(BodyPart.Torso, new List<Renderer>
        {
            leftArm.GetComponent<Renderer>(), rightArm.GetComponent<Renderer>(), torso.GetComponent<Renderer>()
        });
        // Hands, feet and their overlays are optional. Only the left one is tested, and when it is
        // present both sides are added to the part's list.
        if (leftHand)
            opaqueRenderers[BodyPart.Torso].AddRange(new List<Renderer>
            {
                leftHand.GetComponent<Renderer>(), rightHand.GetComponent<Renderer>()
            });
        torsoRenderer = torso.GetComponent<Renderer>();
        opaqueRenderers.Add(BodyPart.Legs, new List<Renderer>
        {
            leftLeg.GetComponent<Renderer>(), rightLeg.GetComponent<Renderer>()
        });
        if (leftFoot)
            opaqueRenderers[BodyPart.Legs].AddRange(new List<Renderer>
            {
                leftFoot.GetComponent<Renderer>(), rightFoot.GetComponent<Renderer>()
            });
        alphaRenderers = new Dictionary<BodyPart, List<Renderer>>();
        alphaRenderers.Add(BodyPart.Head, new List<Renderer>
        {
            headOverlay.GetComponent<Renderer>()
        });
        alphaRenderers.Add(BodyPart.Torso, new List<Renderer>
        {
            leftArmOverlay.GetComponent<Renderer>(),
            rightArmOverlay.GetComponent<Renderer>(),
            torsoOverlay.GetComponent<Renderer>()
        });
        if (leftHandOverlay)
            alphaRenderers[BodyPart.Torso].AddRange(new List<Renderer>
            {
                leftHandOverlay.GetComponent<Renderer>(),
                rightHandOverlay.GetComponent<Renderer>()
            });
        torsoOverlayRenderer = torsoOverlay.GetComponent<Renderer>();
        // The left leg stands for the legs' material, both in the torso slot copy and in
        // GetCurrentTexture.
        legsRenderer = leftLeg.GetComponent<Renderer>();
        alphaRenderers.Add(BodyPart.Legs, new List<Renderer>
        {
            leftLegOverlay.GetComponent<Renderer>(),
            rightLegOverlay.GetComponent<Renderer>()
        });
        if (leftFootOverlay)
            alphaRenderers[BodyPart.Legs].AddRange(new List<Renderer>
            {
                leftFootOverlay.GetComponent<Renderer>(),
                rightFootOverlay.GetComponent<Renderer>()
            });
        renderersSet = true;
    }

    public void SetSkin(Skin skin)
    {
        if (!renderersSet)
            SetRenderers();
        // Only skinIndex is updated here, so a later NextHead continues from the head's own last
        // index.
        skinIndex = skin.index;
        foreach (BodyPart bodyPart in System.Enum.GetValues(typeof(BodyPart)))
            SetSkin(skin, bodyPart);
    }

    public void SetSkin(int index)
    {
        SetSkin(Common.Managers.Manager.Get<SkinManager>().GetSkinByIndex(ref index));
    }

    public void SetSkin(Skin skin, BodyPart bodyPart)
    {
        if (!renderersSet)
            SetRenderers();
        // Gender follows the most recently applied skin, even when only one part changed.
        currentGender = skin.gender;
        if (opaqueRenderers.ContainsKey(bodyPart))
        {
            foreach (var renderer in opaqueRenderers[bodyPart])
                renderer.material = skin.opaqueMaterial;
        }

        if (alphaRenderers.ContainsKey(bodyPart))
        {
            foreach (var renderer in alphaRenderers[bodyPart])
                renderer.material = skin.alphaMaterial;
        }

        // The torso and torso overlay each need a second material slot. That slot takes the legs'
        // main and BRDF textures, so it follows the legs skin after every change, whatever part
        // was set.
        Material[] overlayMaterials = torsoOverlayRenderer.materials;
        overlayMaterials[1] = legsRenderer.material;
        torsoOverlayRenderer.materials = overlayMaterials;
        torsoOverlayRenderer.materials[1].SetTexture("_MainTex", legsRenderer.material.GetTexture("_MainTex"));
        torsoOverlayRenderer.materials[1].SetTexture("_BRDF", legsRenderer.material.GetTexture("_BRDF"));
        Material[] torsoMaterials = torsoRenderer.materials;
        torsoMaterials[1] = legsRenderer.material;
        torsoRenderer.materials = torsoMaterials;
        torsoRenderer.materials[1].SetTexture("_MainTex", legsRenderer.material.GetTexture("_MainTex"));
        torsoRenderer.materials[1].SetTexture("_BRDF", legsRenderer.material.GetTexture("_BRDF"));
    }

    public void NextSkin()
    {
        // Realigns all part indices to the following skin. skinIndex goes by ref to GetSkinByIndex
        // and keeps whatever value that call leaves, while the part indices keep the value from
        // before the call.
        ++skinIndex;
        headIndex = skinIndex;
        bodyIndex = skinIndex;
        legsIndex = skinIndex;
        SetSkin(Common.Managers.Manager.Get<SkinManager>().GetSkinByIndex(ref skinIndex));
    }

    public void NextHead()
    {
        ++headIndex;
        SetSkin(Common.Managers.Manager.Get<SkinManager>().GetSkinByIndex(ref headIndex), BodyPart.Head);
    }

    public void NextBody()
    {
        ++bodyIndex;
        SetSkin(Common.Managers.Manager.Get<SkinManager>().GetSkinByIndex(ref bodyIndex), BodyPart.Torso);
    }

    public void NextLegs()
    {
        ++legsIndex;
        SetSkin(Common.Managers.Manager.Get<SkinManager>().GetSkinByIndex(ref legsIndex), BodyPart.Legs);
    }

    public Texture GetCurrentTexture()
    {
        return legsRenderer.material.mainTexture;
    }

    /// <summary>
    /// Returns the first renderer's material: the left arm for Torso and the left leg for Legs.
    /// </summary>
    public Material GetMaterial(BodyPart part)
    {
        return opaqueRenderers[part][0].material;
    }

    public Material GetAlphaMaterial(BodyPart part)
    {
        return alphaRenderers[part][0].material;
    }
}
