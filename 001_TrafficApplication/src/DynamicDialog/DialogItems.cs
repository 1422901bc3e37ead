namespace TrafficApplication.DynamicDialog
{
	/// <summary>
	/// Summary description for DialogItems.
	/// </summary>
	public class DialogItems
	{
		/// <summary>
		/// The error indicator returned by the websrever when a transaction is successful.
		/// </summary>
		public const int ITEM_HID_ERROR = 0x00000;

		/// <summary>
		/// The HID of the map last an error occurred with.
		/// </summary>
		public const int ITEM_HID_INDICATOR = 0x00001;

		/// <summary>
		/// Payment selection between 1 or 2 maps purchase.
		/// </summary>
		public const int ITEM_PAYMENT = 0x00002;

		/// <summary>
		/// The map HIId to be purchased.
		/// </summary>
		public const int ITEM_MAP = 0x00003;


		/// <summary>
		/// Second email field, numbered after the contact fields rather than beside ITEM_EMAIL.
		/// </summary>
		public const int ITEM_EMAIL      = 10;
		public const int ITEM_EMAIL2      = 20;
		public const int ITEM_PASSWORD   = 11;
		public const int ITEM_FORENAME   = 12;
		public const int ITEM_SURNAME    = 13;
		public const int ITEM_ADDR1      = 14;
		public const int ITEM_ADDR2      = 15;
		public const int ITEM_CITY       = 16;
		public const int ITEM_STATE      = 17;
		public const int ITEM_ZIP        = 18;
		public const int ITEM_PHONE      = 19;

		public const int ITEM_CC_FULLNAME      = 30;
		public const int ITEM_CC_CARDTYPE      = 31;
		public const int ITEM_CC_CARDNUMBER    = 32;
		public const int ITEM_CC_EXP_MONTH     = 33;
		public const int ITEM_CC_EXP_YEAR      = 34;
		public const int ITEM_CC_SECURITY_CODE = 35;

		public const int OPTION_PAYMENT_ONE_MAP = 1;
		public const int OPTION_PAYMENT_TWO_MAP = 2;
		public const int OPTION_PAYMENT_ALL_MAP = 3;

		/// <summary>
		/// Card types start at zero, unlike the payment options, which start at one.
		/// </summary>
		public const int OPTION_CC_CARDTYPE_VISA       = 0;
		public const int OPTION_CC_CARDTYPE_MASTERCARD = 1;
		public const int OPTION_CC_CARDTYPE_DISCOVER   = 2;
		public const int OPTION_CC_CARDTYPE_AMEX       = 3;

		/// <summary>
		/// Maximum lengths, in characters, for the matching input fields.
		/// </summary>
		public const int SIZE_EMAIL    = 128;
		public const int SIZE_PASSWORD = 32;
		public const int SIZE_FORENAME = 32;
		public const int SIZE_SURNAME  = 32;
		public const int SIZE_ADDR1    = 128;
		public const int SIZE_ADDR2    = 128;
		public const int SIZE_CITY     = 32;
		public const int SIZE_ZIP      = 9;
		public const int SIZE_PHONE    = 16;

		public const int SIZE_CC_FULLNAME      = 64;
		public const int SIZE_CC_CARDNUMBER    = 24;
		public const int SIZE_CC_SECURITY_CODE = 4;


		public DialogItems()
		{
		}
	}
}
