using UnityEngine;

public class DonotDes : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // From its first Start, this object persists across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
