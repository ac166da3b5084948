using UnityEngine;

public class GameplayTipCloudToggle : MonoBehaviour
{

    public GameObject m_googleObject;
    public GameObject m_appleObject;

    // Use this for initialization
    void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Runs on every enable and always shows the Google object and hides the Apple one.
	/// </summary>
	void OnEnable()
	{
        m_googleObject.SetActive(true);
        m_appleObject.SetActive(false);

    }
}
