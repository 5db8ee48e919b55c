/*
 * Wires the sibling Button's click to DataManager.Instance.Return; Start needs a Button on this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReturnButtonClickedEvent : MonoBehaviour
{
    private Button m_Button;

    private void Start()
    {
        m_Button = GetComponent<Button>();

        m_Button.onClick.AddListener(DataManager.Instance.Return);
    }

    private void Update()
    {

    }
}
