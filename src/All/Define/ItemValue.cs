/*
 * Prices items: the buy value grows linearly with each level above one, and the sell value scales
 * the buy value by a constant.
 */
using MyLib;

public static class ItemValue {
	public static int GetBuyValue(int value, int level) {
		level--;
		if(level < 0) {
			level = 0;
		}

		return (int)(value * (Define.ITEM_VALUE_LEVEL_COEF * level + 1));
	}

	public static int GetSellValue(int value, int level) {
		return (int)(GetBuyValue(value, level) * Define.ITEM_SELL_COEF);
	}
}
