/*
 * Fills the Text component on this object during Awake by applying the format string to
 * Application.version and the CIBuildNumber resource text. It shows -1 when that resource can't be
 * loaded. The resource text is used exactly as loaded, with no trimming.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTra
{
    [RequireComponent(typeof(Text))]
    public class BuildNumber : MonoBehaviour
    {
        [SerializeField]
        private string format = "{0} ({1})";

        private void Awake()
        {
            string buildNumber = "-1";
            
            var textAsset = Resources.Load<TextAsset>("CIBuildNumber");
            if (textAsset == null)
            {
                Debug.LogWarning("Unable to load Resources/CIBuildNumber.txt", gameObject);
            }
            else
            {
                buildNumber = textAsset.text;
            }

            GetComponent<Text>().text = string.Format(format, Application.version, buildNumber);
        }
    }
}
