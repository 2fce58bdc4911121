/*
 * Keeps a single persistent instance across scene loads. It shows a Unity Ads ad after start
 * seconds, then every interval seconds, with at most countTrying attempts in total. An attempt is
 * used up even when no ad is ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UAdsManager : MonoBehaviour {
    [SerializeField]
    private float start = 3f;
    [SerializeField]
    private float interval = 30f;
    [SerializeField]
    private int countTrying = 3;

    private float t1;

    // Use this for initialization
    void Awake()
    {
        if (FindObjectsOfType<UAdsManager>().Length > 1)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        t1 += Time.deltaTime;
        if (start >= 0 && t1 > start)
        {
            // Setting start to -1 marks the first ad as done, so this branch never runs again and
            // only the interval timer remains.
            start = -1;
            t1 = 0;
            ShowAds();
        }
        if (t1 > interval)
        {
            t1 = 0;
            ShowAds();
        }
    }

    private void ShowAds()
    {
        if (countTrying <= 0)
        {
            return;
        }
        else
        {
            countTrying--;
        }
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }
    }
}
