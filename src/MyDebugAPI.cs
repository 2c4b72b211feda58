/*
 * On any build whose bundle identifier is not the release one, queries the NCMB class
 * FileInfoClass once and publishes the matching record's layout and scenario file names through
 * two static fields; on the release identifier the component removes itself instead. A record
 * matches only if its bundleIdentifer equals this app's identifier and isFileInfoDebug is true.
 * GetManifest polls fileInfoName until it is non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

using LitJson;
using NCMB;

public class MyDebugAPI : MonoBehaviour
{
    /// <summary>
    /// Empty while the query is pending. After the callback it holds the matched record's name or
    /// the sentinel "failed", so any non-empty value means the query has finished.
    /// </summary>
    public static string fileInfoName = string.Empty;
    public static string scenarioFileName = string.Empty;
    // Use this for initialization
    void Start()
    {
        if (Application.bundleIdentifier != "com.colyinc.standMyHeroes")
        {
            getDebugFileInfoName();
        }
        else
        {
            Destroy(this);
        }

    }

    void getDebugFileInfoName()
    {

        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("FileInfoClass");
        query.WhereNotEqualTo("bundleIdentifer", string.Empty);
        Debug.Log("MyDebugAPI Start");
        query.FindAsync((List<NCMBObject> objectList, NCMBException e) =>
        {
            if (e != null)
            {
                fileInfoName = "failed";
                Debug.Log("MyDebugAPI " + e);
            }
            else
            {
                foreach (NCMBObject obj in objectList)
                {
                    Debug.Log("<color=\"cyan\">MyDebugAPI " + (string)obj["bundleIdentifer"] + " " + (bool)obj["isFileInfoDebug"] + " " + (string)obj["fileInfoName"] + "</color>");
                    // The loop stops at the first match, so later records with the same identifier
                    // are ignored.
                    if (Application.bundleIdentifier.Equals((string)obj["bundleIdentifer"]) && (bool)obj["isFileInfoDebug"] == true)
                    {
                        scenarioFileName = (string)obj["scenarioFileName"];
                        fileInfoName = (string)obj["fileInfoName"];
                        Debug.Log("<color=\"cyan\">MyDebugAPI " + (string)obj["fileInfoName"] + "</color>");
                        return;
                    }
                }
                fileInfoName = "failed";
            }
        });
    }
}
