/*
 * Sends a six-character redeem code to a server with a WWW form post, and Update polls the request
 * each frame. CompleteRequest parses the JSON reply and checks the echoed code and a checksum with
 * ValidateCode. It then grants the item through Game.Offers and switches to the purchases screen.
 * All status is shown by overwriting the input field's text, and each new request requires more
 * than 30 s since the last send or failure.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JSONObjectTorlavan = JSONObjectProtostar;

public class UIRedeem : UIScreen
{
    InputField m_input;

    const string m_serverUrl = "https://codes.example/slingRedeem.php";
    WWW m_request;

    const string DATAFIELD_CODE = "code";
    const string DATAFIELD_PASSWORD = "password";
    const string DATAFIELD_TIME = "time";

    string m_requestedCode;

    string m_requestCode;
    float m_requestTime;
    const float MIN_REQUEST_INTERVAL = 30.0f;
    /// <summary>
    /// Starting at -30 allows an immediate first request: at realtime 0.5, 0.5 - (-30) = 30.5,
    /// which exceeds 30.
    /// </summary>
    float m_lastRequestFailTime = -30.0f;

    /// <summary>
    /// True from the send until Update clears m_request on completion or timeout; RedeemCode does
    /// nothing while busy.
    /// </summary>
    public bool IsBusy()
    {
        return m_request != null;
    }

    void Awake()
    {
        m_input = GetComponentInChildren<InputField>();
    }

    public override void Show()
    {
        base.Show();

		Game.Level.ShowPassage(false);
        Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL, true);
    }

    private void OnEnable()
    {
        m_input.text = string.Empty;
    }

    public void RedeemCode()
    {
        if (IsBusy() == false)
        {
            if ((Time.realtimeSinceStartup - m_lastRequestFailTime) > MIN_REQUEST_INTERVAL)
            {
                if (m_input.text.Length == 6)
                {
                    // Recording the send time here means even a successful request blocks another
                    // one for 30 s.
                    m_lastRequestFailTime = Time.realtimeSinceStartup;
                    m_requestedCode = m_input.text;

                    WWWForm form = new WWWForm();
                    // This random number is posted as the "time" field and kept as a string, so
                    // ValidateCode can check the server's reply against it.
                    int time = (int)UnityEngine.Random.Range(111111111111111f, 1000000000000000f);
                    m_requestCode = time.ToString();
                    form.AddField(DATAFIELD_PASSWORD, "REDEEM_PASSWORD");
                    form.AddField(DATAFIELD_CODE, m_requestedCode);
                    form.AddField(DATAFIELD_TIME, time);

                    m_request = new WWW(m_serverUrl, form);
                    // The input field doubles as the status display, so the typed code is replaced
                    // during the request.
                    m_input.text = "SENDING";

                    m_requestTime = Time.timeSinceLevelLoad;
                }
                else
                {
                    m_input.text = "FAILED";
                }
            }
            else
            {
                m_input.text = "TRY LATER";
            }
        }
    }

    void Update()
    {
        if (m_request != null)
        {
            if (m_request.isDone)
            {
                CompleteRequest();
            }
            else if (Time.timeSinceLevelLoad - m_requestTime > 20.0f)
            {
                m_input.text = "TIMEOUT";
                m_request = null;
            }
        }
    }

    void CompleteRequest()
    {
        bool requestSucceeded = false;

        if (m_request.error.IsNullOrEmpty())
        {
            JSONObjectTorlavan j = new JSONObjectTorlavan(m_request.text);

            // Missing "validation", "item" or "code" fields default to 0 or null, which then fail
            // the checks below.
            if ((bool)j == true && j.list.NotNull())
            {
                int validationCode = j.HasField("validation") == true ? (int)j["validation"].n : 0;
                string item = j.HasField("item") == true ? j["item"].str : null;
                string code = j.HasField(DATAFIELD_CODE) == true ? j[DATAFIELD_CODE].str : null;

                // The reply is accepted only if it echoes the code that was sent, its checksum
                // matches, and it names a non-empty item.
                if (code == m_requestedCode && ValidateCode(validationCode, m_requestCode, item, code) &&
                    item.NotNullOrEmpty())
                {
                    string successResult = Game.Offers.RedeemCodeOfferComplete(item);

                    if (successResult.NotNullOrEmpty() == true)
                    {
                        m_input.text = successResult;
                        Game.UI.SwitchScreen(Game.UI.Purchases, null, null, true);
                        requestSucceeded = true;
                    }
                    else
                    {
                        m_input.text = "FAILED";
                    }
                }
                else
                {
                    m_input.text = "FAILED";
                }
            }
            else
            {
                m_input.text = "FAILED";
            }

            Debug.Log("CompleteRequest: "+m_request.text);
        }
        else
        {
            m_input.text = "FAILED";
        }

        m_request = null;

        if (requestSucceeded == false)
        {
            // Any failure restarts the 30 s wait before another request is allowed.
            m_lastRequestFailTime = Time.timeSinceLevelLoad;
        }
    }

    /// <summary>
    /// Builds the checksum over item + request number + code. It adds each character's code minus
    /// 48, then subtracts the code minus 65 of the characters at indexes 0, 2, 4 and so on. A
    /// validation code of 0 or less, or an empty item or request number, always returns false.
    /// </summary>
    private bool ValidateCode(int validationCode, string m_requestedAt, string item, string code)
    {
        if (validationCode > 0 && m_requestedAt.NotNullOrEmpty() && item.NotNullOrEmpty())
        {
            string message = item + m_requestedAt + code;
            int validationValue = 0;

            for (int i = 0, N = message.Length; i < N; ++i)
            {
                validationValue += (message[i] - 48);
            }

            for (int i = 0, N = message.Length; i < N; i += 2)
            {
                validationValue -= (message[i] - 65);
            }

            return validationCode == validationValue;
        }

        return false;
    }

    public void Back()
    {
        Game.UI.SwitchScreen(this, Game.UI.Purchases);
    }
}
