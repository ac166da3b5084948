/// <summary>
/// Groups app-wide constants. They include the game's links and contact addresses, app identifiers,
/// the default comma delimiter and the 150 coins a new player starts with. There are also Persian
/// localisation values: the language name and code, path-style strings for two currency symbols,
/// the Persian-digit zero, and a caret marking a right-to-left space. A pair of currency-code
/// strings completes the set. All are compile-time constants.
/// </summary>
public class MiscDefines
{    
    public const string PRIVACY_URL = "http://studio.example/legal/privacy.html";
    public const string SUPPORT_URL = "http://studio.example/support";
    public const string GAME_LINK = "http://onelink.to/slingkong";
    public const string APP_INVITE_DEEPLINK = "http://";
    public const string APP_ID_IOS = "YOUR_IOS_APP_ID";
    public const char DEFAULT_DELIMITER = ',';

    public const int STARTING_COINS = 150;

    public const string FEEDBACK_EMAIL = "ratemefeedback@studio.example";	
    public const string SUPPORT_EMAIL_CAFEBAZAAR = "help@publisher.example";

    public const string AMAZON_STORE_LINK = "amzn://apps/android?p=com.example.sling.amazon";
    public const string CAFEBAZAAR_STORE_LINK = "bazaar://details?id=com.example.sling";
    public const string CAFEBAZAAR_TELEGRAM_LINK = "https://t.me/publisher_example";

    public const string PERSIAN_LANGUAGE = "Persian";
    public const string PERSIAN_LANGUAGE_CODE = "fa";
    public const string PERSIAN_CURRENCY_SYMBOL = "GAME/PERSIAN_CURRENCY_SYMBOL";
    public const string PERSIAN_CURRENCY_SYMBOL_TOMANS = "GAME/PERSIAN_CURRENCY_SYMBOL_TOMANS";
    public const char PERSIAN_ZERO_CHARACTER = '۰';
    public const string RTL_SPACE_SYMBOL = "^";

    public const string KOREAN_INCORRECT_CURRENCY_CODE = "R$";
    public const string KOREAN_CURRENCY_CODE = "₹";
}
