/*
 * When editing ends, the typed name is passed to ProtoNet and the entry hides 0.1s later. If the
 * game services are not ProtoNet, nothing happens and the entry stays visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using P31RestKit;

public class UINameEntry : MonoBehaviour
{
    [SerializeField]
    private InputField m_field;

    void Start()
    {
        m_field.onValidateInput += ValidateInput;
        m_field.onEndEdit.AddListener(SetName);
    }

    public void SetName(string name)
    {
        ProtoNet proto = Game.GameServices as ProtoNet;
        if(proto != null)
        {
            proto.UISetUsername(name);

            LeanTween.delayedCall(0.1f, HideThis);
        }
    }

    void HideThis()
    {
        gameObject.SetActive(false);
    }

    char ValidateInput(string text, int charIndex, char addedChar)
    {
        // Accepts every character unchanged.
        return addedChar;
    }
}
