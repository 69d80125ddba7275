/*
 * Shows the current biome name in the Text on the same object. It subscribes in Awake to the first
 * BiomChecker found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class BiomDisplayText : MonoBehaviour
{
    Text text;
    BiomChecker connectedChecker;

    // Use this for initialization
    void Awake()
    {
        this.text = GetComponent<Text>();
        // If no checker exists when Awake runs, the text never updates.
        connectedChecker = FindObjectOfType<BiomChecker>();
        if (connectedChecker != null)
        {
            connectedChecker.BiomChanged += OnBiomChanged;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnBiomChanged(object obj, BiomChecker.BiomChangedArgs args)
    {
        // Displays the enum member name.
        text.text = args.currentBiom.ToString();
    }
}
