/*
 * Switches sale UI on or off according to whether the live-event IAP_COIN_BONUS modifier is
 * active. It refreshes each time the component is enabled and whenever the live-event system
 * reports that an event has ended. While the bonus is active, it also fills in text for each coin
 * pack's extra coins, the event title and the multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISaleSwitch : MonoBehaviour
{
    [SerializeField] GameObject[] m_objectsToShow = null;
    [SerializeField] GameObject[] m_objectsToHide = null;
    [SerializeField] Text[] m_extraCoinValues = null;
    [SerializeField] private Text m_eventName = null;
    [SerializeField] private Text m_bonusAmount = null;

    void OnEnable()
    {
        Game.LiveEvents.OnEventOver += OnEventOver;
        SetupSaleUI();
    }

    void OnEventOver()
    {
        SetupSaleUI();
    }

    void SetupSaleUI()
    {
        bool isCoinBonusActive = Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.IAP_COIN_BONUS);

        for (int i = 0; i < m_objectsToShow.Length; i++)
        {
            m_objectsToShow[i].SetActive(isCoinBonusActive);
        }

        for (int i = 0; i < m_objectsToHide.Length; i++)
        {
            m_objectsToHide[i].SetActive(!isCoinBonusActive);
        }

        if (isCoinBonusActive)
        { 
            SetupBonusCoinText();
        }
    }

    void SetupBonusCoinText()
    {
        float coinBonusMult = 0;
        // The out overload supplies the multiplier; its return value is ignored because this only
        // runs after SetupSaleUI found the modifier active.
        Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.IAP_COIN_BONUS, out coinBonusMult);

        for (int i = 0; i < m_extraCoinValues.Length; i++)
        {
            // Slot i reads the offer "coins"+i, so slots must be ordered to match the offer ids. A
            // pack of 1000 with a multiplier of 1.5 shows 500 extra coins, formatted with group
            // separators and no decimals.
            float extraCoins = Game.Offers.GetCoinScreenOffer("coins" + i).RewardAmount * coinBonusMult - Game.Offers.GetCoinScreenOffer("coins" + i).RewardAmount;
            m_extraCoinValues[i].text = "+" + extraCoins.ToString("n0") + " " + StringTable.Localise("GAME/FREE");
        }

        if (m_eventName.NotNull())
        {
            m_eventName.text = StringTable.Localise(Game.LiveEvents.GetTitle());
        }

        if (m_bonusAmount.NotNull())
        {
            // Uses default float formatting, so 1.5 shows as "x1.5" and 2 shows as "x2".
            m_bonusAmount.text = "x" + coinBonusMult;
        }
    }
}
