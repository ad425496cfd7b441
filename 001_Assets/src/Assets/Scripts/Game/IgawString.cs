/*
 * Holds string constants naming tracked events: nickname completion, crystal and package
 * purchases, single and ten-draw gacha pulls, random purchases, gold and foliage charges, coupon
 * entry, experience, guardian promotion and VIP purchases.
 */
namespace Torvaria {
public static class IgawString {

	public static readonly string nickname_complete = "nickname_complete";
	/// <summary>
	/// Each value spells out its own field name. Renaming a field therefore leaves the sent string
	/// unchanged unless the literal is edited as well, and the reverse is also true.
	/// </summary>
	public static readonly string purchase_crystals_500 = "purchase_crystals_500";
	public static readonly string purchase_crystals_1100 = "purchase_crystals_1100";
	public static readonly string purchase_crystals_3300 = "purchase_crystals_3300";
	public static readonly string purchase_crystals_7200 = "purchase_crystals_7200";
	public static readonly string purchase_crystals_12000 = "purchase_crystals_12000";
	public static readonly string purchase_crystals_month = "purchase_crystals_month";
	public static readonly string purchase_package_silver = "purchase_package_silver";
	public static readonly string purchase_package_gold = "purchase_package_gold";
	public static readonly string purchase_package_platinum = "purchase_package_platinum";
	public static readonly string gatcha_normal_1 = "gatcha_normal_1";
	public static readonly string gatcha_normal_10 = "gatcha_normal_10";
	public static readonly string gatcha_premium_1 = "gatcha_premium_1";
	public static readonly string gatcha_premium_10 = "gatcha_premium_10";
	public static readonly string purchase_normal_random = "purchase_normal_random";
	public static readonly string purchase_premium_random = "purchase_premium_random";
	public static readonly string charge_gold = "charge_gold";
	public static readonly string charge_foliage = "charge_foliage";

	public static readonly string insert_coupon = "insert_coupon";

	public static readonly string Exp_ = "Exp_";

	public static readonly string Guardian_promotion = "Guardian_promotion";

	public static readonly string Purchase_Vip_Limit_Package = "Purchase_Vip_Limit_Package";

	public static readonly string Purchase_Vip_Week = "Purchase_Vip_Week";

}


}
