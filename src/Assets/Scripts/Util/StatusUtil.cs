/*
 * Stateless helpers that read master and capture tables through MyDatabase.Instance to build what
 * status and item screens show, and to apply party and inventory changes. GetDefaultStatus adds
 * race and job base values, growth scaled by level, passive skill bonuses, equipment and enchants
 * into one Status, with passive skill levels supplied by GetPassiveSkillIds. Enchant rolling runs
 * from GetRamdomEnchants or GetSingleEnchant through a weighted pick over the enchant master rows,
 * then GetRamdomEnchantsLevel and GetEnchantsLevelRange. The class keeps no fields of its own.
 * LostPartyMember and CheckAndAddItem write to the database and user data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MyLib;

public static class StatusUtil {

	public static Sprite GetCharactersIcon(int raceId,int sexId){
		return ResourceManager.GetCharactersIcon(raceId,sexId);
	}

	public static Sprite GetCharactersImage(int raceId,int sexId){
		return ResourceManager.GetCharactersImage(raceId,sexId);
	}


	public static Sprite GetNumIcon(int num){
		return ResourceManager.GetNumIcon(num);
	}

	public static Sprite GetItemIcon(int iconId){
		return ResourceManager.GetItemIcon(iconId);
	}

	public static string GetSexText(int sexId){
		string sexText;

		// Male and female ids map to gender symbols; any other id, including an unset one, shows a
		// hyphen.
		if(sexId == Define.DB_SEX_ID_MALE){
			sexText = "♂";
		}
		else if(sexId == Define.DB_SEX_ID_FEMALE){
			sexText = "♀";
		}
		else{
			sexText = Define.HYPHEN;
		}

		return sexText;
	}

	public static string GetLevelText(int level){
		string levelText;

		// Levels of zero or below show a hyphen, while SP shows zero as "0" and only negatives as
		// a hyphen.
		if(level > 0){
			levelText = level.ToString();
		}
		else{
			levelText = Define.HYPHEN;
		}

		return levelText;
	}

	public static string GetSpText(int sp){
		string spText;

		if(sp >=0 ){
			spText = sp.ToString();
		}
		else{
			spText = Define.HYPHEN;
		}
		
		return spText;
	}

	/// <summary>
	/// Both text lookups go race or job row, then its nameId, then the text row's define key, then
	/// TextManager; an id with no master row makes the nameId access fail.
	/// </summary>
	public static void GetRaceTextAndJobText(int raceId,int jobId,out string raceText,out string jobText){
		MyDatabase db = MyDatabase.Instance;
		RaceMasterData raceData = db.GetRaceMasterTable().SelectFromPrimaryKey(raceId);
		JobMasterData jobData = db.GetJobMasterTable().SelectFromPrimaryKey(jobId);
		
		TextMasterTable textTable = db.GetTextMasterTable();
		raceText = TextManager.Get(textTable.SelectFromPrimaryKey(raceData.nameId).define);
		jobText = TextManager.Get(textTable.SelectFromPrimaryKey(jobData.nameId).define);

	}

	/// <summary>
	/// Each passive skill of every special skill row for this race and job becomes one line of the
	/// form name, colon, description, ended by Define.ENTER; no matching rows gives an empty
	/// string.
	/// </summary>
	public static string GetCharacteristicsText(int raceId,int jobId){
		MyDatabase db = MyDatabase.Instance;
		StringBuilder strBuilder = new StringBuilder();
		List<SpecialSkillMasterData> specialList = db.GetSpecialSkillMasterTable().SelectAllFromRaceIdAndJobId(raceId,jobId);
		
		foreach(SpecialSkillMasterData specialSkillData in specialList){
			foreach(int skillId in ParseIdsTextToInt(specialSkillData.passiveSkilIds)){
				SkillMasterData skillData = db.GetSkillMasterTable().SelectFromPrimaryKey(skillId);
				strBuilder.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(skillData.nameId).define));
				strBuilder.Append(Define.COLON);
				strBuilder.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(skillData.descriptionId).define));
				strBuilder.Append(Define.ENTER);
			}
		}

		return strBuilder.ToString();
	}
	
	public static string GetRandomName(int sexId){
		string[] nameTable = null;
		
		// Any language other than Japanese uses the English tables, and sex id 0 picks the male
		// table while every other value picks the female one.
		if(UserData.UseLanguage == (int)Define.LanguageType.JAPANESE){
			if(sexId == 0){
				nameTable =  Define.NAME_TABLE_MALE_JAPANESE;
			}
			else{
				nameTable = Define.NAME_TABLE_FEMALE_JAPANESE;
			}
		}
		else{
			if(sexId == 0){
				nameTable =  Define.NAME_TABLE_MALE_ENGLISH;
			}
			else{
				nameTable = Define.NAME_TABLE_FEMALE_ENGLISH;
			}
		}
		
		
		return nameTable[ MyRandom.Get(nameTable.Length) ];
	}

	/// <summary>
	/// The race and job pair checked first always refunds 0, before any skill or race adjustment.
	/// </summary>
	public static int GetReturnExp(PartyCaptureData data){

		if(data.raceId == Define.DB_RACE_ID_ELIZA && data.jobId == Define.DB_JOB_ID_ELIZA){
			return 0;
		}

		// The refund is a share of the exp spent reaching the current level, truncated to int;
		// decimal keeps the multiply exact before truncation.
		int returnExp = (int)((decimal)LevelManager.GetSpentExp(data.level) * (decimal)Define.RETURN_EXP_PER);
		int skillId = 1111;

		Dictionary<int,int> passiveSkillDict = GetPassiveSkillIds(data);
		
		// Passive skill 1111 adds 3% per level: 500 exp at skill level 3 gives 500 × 1.09 = 545,
		// and a homunculus or antique then halves it with integer division to 272.
		if(passiveSkillDict.ContainsKey(skillId)){
			int skillLevel = passiveSkillDict[skillId];
			decimal per = (0.03m) * (decimal)skillLevel + 1;
			returnExp = (int)((decimal)returnExp * per);
		}

		if(data.raceId == Define.DB_RACE_ID_HOMUNCULUS || data.raceId == Define.DB_RACE_ID_ANTIQUE){
			returnExp /= 2;
		}

		return returnExp;
	}

	public static long GetReturnSc(PartyCaptureData data){

		decimal[] soulPointDiscountTable = {0.0m,0.55m,0.62m,0.68m,0.74m,0.80m,0.85m,0.90m,0.95m,1.0m};
		decimal addExpCrrect = 0.0012m;
		decimal levelSteroid = 5000.0m;
		decimal addScCorrect = 1.94m;
		
		// Exp from level 1 to the current level, times 0.0012, is the base before the level factor
		// and correction.
		decimal baseSc = LevelManager.GetExpBetweenLevels(1,data.level) * addExpCrrect;
		// Level over 5000 plus one grows slowly with level: level 100 gives 1.02.
		decimal baseSteroid = (data.level / levelSteroid) + 1;
		
		decimal returnScDecimal = baseSc * baseSteroid * addScCorrect;
				
		// soulPoint indexes the ten-entry table, so it must lie in 0..9; 0 multiplies by 0 and
		// refunds nothing. Base 1000 at level 100 gives 1000 × 1.02 × 1.94 = 1978.8, kept as 1978
		// at soulPoint 9, and halved to 989 for a homunculus or antique.
		long returnSc = (long)(returnScDecimal * soulPointDiscountTable[data.soulPoint]);
		
		if(data.raceId == Define.DB_RACE_ID_HOMUNCULUS || data.raceId == Define.DB_RACE_ID_ANTIQUE){
			returnSc /= 2;
		}
		
		return returnSc;
	}

	// このメソッドをそのままpublicにすると無限ループにつながる可能性が高くて怖いので
	// pameterのconflictを防ぐ為に、publicなgetterを分けて定義してます。
	private static Status GetDefaultStatus(PartyCaptureData partyCaptureData,bool onlyHp,Dictionary<int,int> passiveSkillDict){

		// Growth values are multiplied by level - 1, so a level 1 character gets only the race and
		// job base values.
		int currentLevel = partyCaptureData.level - 1;


		MyDatabase db = MyDatabase.Instance;
		
		
		// 種族を取得
		int raceId = partyCaptureData.raceId;
		
		Status raceStatus = new Status();
		
		RaceMasterData raceData = db.GetRaceMasterTable().SelectFromPrimaryKey(raceId);
		GrowupRaceMasterData raceGrowupData = db.GetGrowupRaceMasterTable().SelectFromPrimaryKey(raceId);
		// Mul is applied to the row just fetched from the growth table before it is added to
		// raceStatus.
		raceGrowupData.Mul((float)currentLevel);
		
		raceStatus.Add(raceData);
		raceStatus.Add(raceGrowupData);
		
		// 職業を取得
		int jobId = partyCaptureData.jobId;
		
		JobMasterData jobData = db.GetJobMasterTable().SelectFromPrimaryKey(jobId);
		GrowupJobMasterData jobGrowupData = db.GetGrowupJobMasterTable().SelectFromPrimaryKey(jobId);
		jobGrowupData.Mul((float)currentLevel);
		
		raceStatus.Add(jobData);
		raceStatus.Add(jobGrowupData);
		

		
		// The public overload may pass a dictionary it already built; only a null one is rebuilt
		// here, and the HP-only path never needs one.
		if(onlyHp == false && passiveSkillDict == null){
			passiveSkillDict = GetPassiveSkillIds(partyCaptureData);
		}
		

		// 状態異常防御加算値をセットしてみる
		int dokeshiResLevel = onlyHp ? 0: GetPassiveSkillLevelFromPassiveSkillIdList(passiveSkillDict,1115);
		// Each level adds 2 to both poison and paralysis resistance. With onlyHp every skill level
		// is forced to 0, so the null dictionary is never read.
		int dokeshiResValue = dokeshiResLevel * 2;
		raceStatus.poisonRes += dokeshiResValue;
		raceStatus.paralysisRes += dokeshiResValue;



		
		int kuroRoseResLevel = onlyHp ? 0: GetPassiveSkillLevelFromPassiveSkillIdList(passiveSkillDict,1114);
		int kuroRoseResValue = kuroRoseResLevel * 2;
		raceStatus.blindRes += kuroRoseResValue;
		

		// エリザなら転生回数補正
		int eliaSkillLevel = onlyHp ? 0 : GetPassiveSkillLevelFromPassiveSkillIdList(passiveSkillDict,Define.SPECIAL_SKILL_8);
		if(eliaSkillLevel > 0){
			// Fewer soul points give a larger intl bonus: intl 40 at soulPoint 5 gains ceil(40 ×
			// 0.0625 × 4) = 10, and soulPoint 9 gains nothing.
			raceStatus.intl += Mathf.CeilToInt(raceStatus.intl * (float)(0.0625f) * (9-partyCaptureData.soulPoint) );
		}
		
		// 装備から付加値を取得
		int rightWeaponKindFlg = 0;
		// Weapon kind flags stay 0 when no item sits in equipment part 1 or 2; the one-weapon str
		// bonus after the loop tests for that 0.
		int leftWeaponKindFlg = 0;
		
		int porterSkillLevel = onlyHp ? 0 : GetPassiveSkillLevelFromPassiveSkillIdList(passiveSkillDict,1112);
		
		// parsonalStatus gathers only equipment values and enchantStatus only enchant values, so
		// the enchant cap can be applied without touching race, job or equipment values.
		Status parsonalStatus = new Status();
		Status enchantStatus = new Status();


		ItemCaptureTable table = db.GetItemCaptureTable();

		List<ItemCaptureDataWithSpec> itemList = table.SelectFromEquipmentIdWithSpec(partyCaptureData.id);
		foreach(ItemCaptureDataWithSpec data in itemList){
			int equipmentPartsId = data.equipmentPartsId;

			parsonalStatus.Add(data);

			// Parts 1 and 2 are the right and left weapon slots, judged by which kind flag each
			// one fills; only these add their element to elementsIds.
			if(equipmentPartsId == 1 ||
			   equipmentPartsId == 2 ){

				parsonalStatus.elementsIds.Add(data.elementsId);



				int kindFlg = db.GetItemMasterTable().SelectFromPrimaryKey(data.itemId).itemKindFlg;
				
				if(equipmentPartsId == 1){
					rightWeaponKindFlg = kindFlg;
				}
				else{
					leftWeaponKindFlg = kindFlg;
				}
			}

			// When the part 2 item is reached and both recorded kinds fall within the fist range,
			// the equipment intl summed so far is cut to 60%, rounded up.
			if(onlyHp == false && equipmentPartsId == 2 && 
			   ((int)ItemManager.WeaponKind.FIST_M <= rightWeaponKindFlg && rightWeaponKindFlg <= (int)ItemManager.WeaponKind.FIST_L) && 
			   ((int)ItemManager.WeaponKind.FIST_M <= leftWeaponKindFlg && leftWeaponKindFlg <= (int)ItemManager.WeaponKind.FIST_L)
			   ){
				parsonalStatus.intl = Mathf.CeilToInt(parsonalStatus.intl * 0.6f);
			}



			// エンチャントのステータスも計算
			List<int> enchantIds 	= StringUtil.ParseNumsArrayStringToIntList(data.enchantIds);
			// Ids and levels are paired by index, so both strings must hold the same number of
			// entries.
			List<int> enchantLevels = StringUtil.ParseNumsArrayStringToIntList(data.enchantLevels);



			for(int i = 0;i < enchantIds.Count;i++){

				int enchantsId 		= enchantIds[i];
				int enchantsLevel 	= enchantLevels[i];

				// Each enchant adds its level to the matching field; ids with no case are ignored.
				switch((ItemManager.EnchantKind)enchantsId){
				
				case ItemManager.EnchantKind.NONE:
					break;
				
				case ItemManager.EnchantKind.PLUS_HP:
					enchantStatus.hp += enchantsLevel;
					break;
				
				case ItemManager.EnchantKind.PLUS_STR:
					enchantStatus.str += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_VIT:
					enchantStatus.vit += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_INT:
					enchantStatus.intl += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_AGI:
					enchantStatus.agi += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_DEX:
					enchantStatus.dex += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_LUK:
					enchantStatus.luk += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_FIRE_RES:
					enchantStatus.fireRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_WATER_RES:
					enchantStatus.waterRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_THUNDER_RES:
					enchantStatus.thunderRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_WIND_RES:
					enchantStatus.windRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_EARTH_RES:
					enchantStatus.earthRes += enchantsLevel;
					break;
				
				case ItemManager.EnchantKind.PLUS_LIGHT_RES:
					enchantStatus.lightRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_DARK_RES:
					enchantStatus.darkRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_POISON_RES:
					enchantStatus.poisonRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_PARALYSIS_RES:
					enchantStatus.paralysisRes += enchantsLevel;
					break;
				
				case ItemManager.EnchantKind.PLUS_BLIND_RES:
					enchantStatus.blindRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_SLEEP_RES:
					enchantStatus.sleepRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_PANIC_RES:
					enchantStatus.panicRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_SILENT_RES:
					enchantStatus.silentRes += enchantsLevel;
					break;
				
				case ItemManager.EnchantKind.PLUS_DEATH_RES:
					enchantStatus.deathRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_HIT_RATE:
					enchantStatus.hitRateBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_AVOID_RATE:
					enchantStatus.avoidRate += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_COUNTER_RATE:
					enchantStatus.counterRate += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_MAGIC_AVOID_RATE:
					enchantStatus.magicAvoidRate += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_MAGIC_COUNTER_RATE:
					enchantStatus.magicCounterRate += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_CRITICAL_RATE:
					enchantStatus.criticalRate += enchantsLevel;
					break;
					
				// This kind adds the same level to HP and all six base stats at once, and the two
				// cases after it do the same for every element and every ailment resistance.
				case ItemManager.EnchantKind.PLUS_MAX_HP_STR_VIT_INT_AGI_DEX_LUK:
					enchantStatus.hp += enchantsLevel;
					enchantStatus.str += enchantsLevel;
					enchantStatus.vit += enchantsLevel;
					enchantStatus.intl += enchantsLevel;
					enchantStatus.agi += enchantsLevel;
					enchantStatus.dex += enchantsLevel;
					enchantStatus.luk += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_ALL_ELEMENT_RES:
					enchantStatus.fireRes += enchantsLevel;
					enchantStatus.waterRes += enchantsLevel;
					enchantStatus.thunderRes += enchantsLevel;
					enchantStatus.windRes += enchantsLevel;
					enchantStatus.earthRes += enchantsLevel;
					enchantStatus.lightRes += enchantsLevel;
					enchantStatus.darkRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_ALL_STATUS_RES:
					enchantStatus.poisonRes += enchantsLevel;
					enchantStatus.paralysisRes += enchantsLevel;
					enchantStatus.blindRes += enchantsLevel;
					enchantStatus.sleepRes += enchantsLevel;
					enchantStatus.panicRes += enchantsLevel;
					enchantStatus.silentRes += enchantsLevel;
					enchantStatus.deathRes += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_GUARD_RATE_BONUS:
					enchantStatus.guardPerBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_ESCAPE_RATE_BONUS:
					enchantStatus.escapeRateBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_DAMAGE_PER_BONUS:
					enchantStatus.damagePerBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_HEAL_PER_BONUS:
					enchantStatus.healPerBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_ADD_EFFECT_INVOKE_RATE_BONUS:
					enchantStatus.addEffectInvokeRateBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_CRITICAL_DAMEGE_PER_BONUS:
					enchantStatus.criticalDamagePerBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_DAMEGE_CUT_PER_BONUS:
					enchantStatus.damageCutPerBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_HEAL_VAL_PER_BONUS:
					enchantStatus.healValPerBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_DRAIN_PER_BONUS:
					enchantStatus.drainPerBonus += enchantsLevel;
					break;
					
				case ItemManager.EnchantKind.PLUS_REGENERATE_PER_BONUS:
					enchantStatus.regeneratePerBonus += enchantsLevel;
					break;
					
				// Floating and guts are flags, so more than one such enchant has the same effect
				// as one.
				case ItemManager.EnchantKind.PLUS_FLOATING:
					enchantStatus.isFloating = true;
					break;
					
				case ItemManager.EnchantKind.PLUS_GUTS:
					enchantStatus.isGuts = true;
					break;

				case ItemManager.EnchantKind.PLUS_ITEM_DROP_RATE:
					enchantStatus.itemDropRateBonus += enchantsLevel;
					break;

				case ItemManager.EnchantKind.PLUS_RARE_DROP_RATE:
					enchantStatus.rareDropRateBonus += enchantsLevel;
					break;

				case ItemManager.EnchantKind.PLUS_EXP:
					enchantStatus.expUpPerBonus += enchantsLevel;
					break;
				}
			}
		}

		// ポーターならば、素STR補正
		if( ( rightWeaponKindFlg == 0 && 1 <= leftWeaponKindFlg && leftWeaponKindFlg <= 6	) ||
		    (1 <= rightWeaponKindFlg && rightWeaponKindFlg <= 6 && leftWeaponKindFlg == 0 )	){

			// Exactly one weapon slot filled with kind 1 to 6 raises equipment str by 5% per level
			// of passive skill 1112, rounded up: str 30 at level 2 gains 3.
			parsonalStatus.str += Mathf.CeilToInt(parsonalStatus.str * (1.0f * 0.05f * porterSkillLevel));

		}



		// The cap runs before race and equipment values are added, so it limits only the enchant
		// totals.
		enchantStatus = CheckEnchantUpperLimit(enchantStatus);






		// 最後に各ステータスを合算する
		enchantStatus.Add(raceStatus);
		// Race and equipment values are added onto the enchant Status, which is the object
		// returned.
		enchantStatus.Add(parsonalStatus);
		enchantStatus.elementsIds.AddRange(parsonalStatus.elementsIds);

		return enchantStatus;
	}

	/// <summary>
	/// Clamps each rate bonus to its ceiling, mostly 20, with 50 for escape rate and critical
	/// damage, and 10 for drain and regenerate; values below the ceiling, negatives included, pass
	/// unchanged.
	/// </summary>
	private static Status CheckEnchantUpperLimit(Status status){
		if(status.avoidRate > 20){
			status.avoidRate = 20;
		}
		
		if(status.counterRate > 20){
			status.counterRate = 20;
		}
		
		if(status.magicAvoidRate > 20){
			status.magicAvoidRate = 20;
		}
		
		if(status.magicCounterRate > 20){
			status.magicCounterRate = 20;
		}
		
		if(status.criticalRate > 20){
			status.criticalRate = 20;
		}
		
		if(status.guardPerBonus > 20){
			status.guardPerBonus = 20;
		}
		
		if(status.escapeRateBonus > 50){
			status.escapeRateBonus = 50;
		}
		
		if(status.damagePerBonus > 20){
			status.damagePerBonus = 20;
		}
		
		if(status.healPerBonus > 20){
			status.healPerBonus= 20;
		}
		
		if(status.addEffectInvokeRateBonus > 20){
			status.addEffectInvokeRateBonus = 20;
		}
		
		if(status.criticalDamagePerBonus > 50){
			status.criticalDamagePerBonus = 50;
		}
		
		if(status.damageCutPerBonus > 20){
			status.damageCutPerBonus = 20;
		}
		
		if(status.healValPerBonus > 20){
			status.healValPerBonus = 20;
		}

		if(status.drainPerBonus > 10){
			status.drainPerBonus = 10;
		}
		
		if(status.regeneratePerBonus > 10){
			status.regeneratePerBonus = 10;
		}
		return status;
	}

	/// <summary>
	/// Full status; a null dictionary makes the core method build the passive skill dictionary from
	/// the database.
	/// </summary>
	public static Status GetDefaultStatus(PartyCaptureData partyCaptureData,Dictionary<int,int> passiveSkillDict){
		return GetDefaultStatus(partyCaptureData, false, passiveSkillDict);
	}


	/// <summary>
	/// Passive skills are skipped entirely, so bonuses that rest on skill levels are left out of
	/// the result.
	/// </summary>
	public static Status GetDefaultStatusOnlyHp(PartyCaptureData partyCaptureData){
		return GetDefaultStatus(partyCaptureData, true, null);
	}


	/// <summary>
	/// Builds a map from skill id to level. Race, job and special skill entries use Add, which
	/// throws on a repeated id, so these sources must not share a skill. Equipment entries, added
	/// last, keep the higher level when an id is already present.
	/// </summary>
	public static Dictionary<int,int> GetPassiveSkillIds(PartyCaptureData partyCaptureData){

		// 返り値を組み立てる
		Dictionary<int,int> passiveDict = new Dictionary<int, int>();

		int partyCaptureId 	= partyCaptureData.id;
		int raceId 			= partyCaptureData.raceId;
		int jobId 			= partyCaptureData.jobId;
		
		MyDatabase db = MyDatabase.Instance;
		SkillMasterTable masterTable = db.GetSkillMasterTable();
		
		// まずは種族から習得可能なスキルを聞く
		List<SkillMasterDataWithLevel> raceSkillLearnableList = db.GetSkillLearnableRaceMasterTable().SelectAllPassivekillFromRaceId(raceId);
		foreach(SkillMasterDataWithLevel data in raceSkillLearnableList){
			passiveDict.Add(data.id,data.level);
		}
		
		// つぎに職業から習得可能なスキルを聞く
		List<SkillMasterDataWithLevel> jobSkillLearnableList = db.GetSkillLearnableJobMasterTable().SelectAllPassivekillFromJobId(jobId);
		foreach(SkillMasterDataWithLevel data in jobSkillLearnableList){
			passiveDict.Add(data.id,data.level);
		}
		
		// 固有スキルを聞く
		SpecialSkillMasterTable specialTable = db.GetSpecialSkillMasterTable();
		List<SpecialSkillMasterData> specialDataList = specialTable.SelectAllFromRaceIdAndJobId(raceId,jobId);
		
		foreach(SpecialSkillMasterData specialData in specialDataList){
			
			foreach(int passiveSkillId in ParseIdsTextToInt(specialData.passiveSkilIds)){
				// Special skills always count as level 1.
				passiveDict.Add(passiveSkillId,1);
			}
		}


		// 最後に装備からセットされているパッシブスキルを聞く
		int[] neesCheckItemIdArray = new int[]{
			15,66,165,802,1054,1159
		};

		// Only the six listed item ids are looked up for granted passive skills; other equipped
		// items add none.
		List<ItemCaptureData> itemCaptureList = db.GetItemCaptureTable().SelectFromEquipmentId(partyCaptureId);
		ItemSpecMasterTable specTable = db.GetItemSpecMasterTable();
		
		foreach(ItemCaptureData itemData in itemCaptureList){
			bool needsCheck = false;
			
			foreach(int neesCheckItemId in neesCheckItemIdArray){
				if(neesCheckItemId == itemData.itemId){
					needsCheck = true;
					break;
				}
			}
			
			if(needsCheck){
				// The spec row depends on both item id and item level, so one item can grant
				// different skills or levels at each level.
				ItemSpecMasterData specData = specTable.SelectFromItemIdAndItemLevel(itemData.itemId,itemData.level);
				
				List<int> specAndPassiveSkillIdList = ParseIdsTextToInt(specData.passiveSkilIds);
				List<int> specAndPassiveSkillLevelList = ParseIdsTextToInt(specData.passiveSkilLevels);
				
				for(int i = 0;i < specAndPassiveSkillIdList.Count;i ++){
					int skillId = specAndPassiveSkillIdList[i];
					int skillLevel = specAndPassiveSkillLevelList[i];
					int skillLevelTemp;
					
					// キー重複してないかチェック
					if(passiveDict.TryGetValue(skillId,out skillLevelTemp)){
						if(skillLevelTemp < skillLevel){
							passiveDict[skillId] = skillLevel;
						}
					}
					else{
						passiveDict.Add(skillId,skillLevel);
					}
				}
			}
		}
		
		return passiveDict;
	}


	/// <summary>
	/// One dictionary per member, in list order, so the result can be searched many times without
	/// querying again.
	/// </summary>
	public static List<Dictionary<int,int>> GetPassiveSkillPairListFromPartyCaptureList(List<PartyCaptureData> list){

		List<Dictionary<int,int>> dictList = new List<Dictionary<int, int>>();

		foreach(PartyCaptureData data in list){
			dictList.Add( GetPassiveSkillIds(data) );
		}

		return dictList;
	}

	/// <summary>
	/// Returns the highest level of the skill found across members, or 0 when none has it.
	/// </summary>
	public static int GetPassiveSkillLevelFromPassiveSkillPairList(List<Dictionary<int,int>> list,int skillId){

		int skillLevel = 0;

		foreach(Dictionary<int,int> pair in list){
			int levelTemp;
			if(pair.TryGetValue(skillId,out levelTemp)){
				if(skillLevel < levelTemp){
					skillLevel = levelTemp;
				}
			}
		}

		return skillLevel;
	}

	/// <summary>
	/// Gives the same result as building the pair list first, but queries the database for each
	/// member on every call.
	/// </summary>
	public static int GetPassiveSkillLevelFromPartyCaptureList(List<PartyCaptureData> list,int skillId){
		
		int skillLevel = 0;
		
		foreach(PartyCaptureData data in list){
			Dictionary<int,int> pair = GetPassiveSkillIds(data);
			int levelTemp;
			if(pair.TryGetValue(skillId,out levelTemp)){
				if(skillLevel < levelTemp){
					skillLevel = levelTemp;
				}
			}
		}
		
		return skillLevel;
	}


	/// <summary>
	/// Returns the stored level, or 0 when the skill is missing or its level is not positive.
	/// </summary>
	public static int GetPassiveSkillLevelFromPassiveSkillIdList(Dictionary<int,int> pair,int skillId){
		
		int skillLevel = 0;
		
		int levelTemp;
		if(pair.TryGetValue(skillId,out levelTemp)){
			if(skillLevel < levelTemp){
				skillLevel = levelTemp;
			}
		}
		
		return skillLevel;
	}

	/// <summary>
	/// Finds every special skill row that contains the skill, then checks whether any party member
	/// with that race and job qualifies; the first one found returns true.
	/// </summary>
	public static bool CheckHaveSpecialSkill(int specialSkillId,bool includeSubMember,bool includeDeadMember){
		MyDatabase db = MyDatabase.Instance;

		List<SpecialSkillMasterData> includeSpecilaSkillList = db.GetSpecialSkillMasterTable().SelectFromPassiveSkillId(specialSkillId);

		foreach(SpecialSkillMasterData data in includeSpecilaSkillList){
			List<PartyCaptureData> pCaptureList = db.GetPartyCaptureTable().SelectFromRaceIdAndJobId(data.raceId,data.jobId);
			
			foreach(PartyCaptureData captureData in pCaptureList){
				if(false == includeDeadMember && captureData.deadFlg){
					continue;
				}
				
				// positionId 0 marks a member outside the active party, which is skipped unless
				// sub members are allowed.
				if(false == includeSubMember && captureData.positionId == 0){
					continue;
				}

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Removes the listed members and renumbers everyone else from 1 upward in list order. A
	/// removed member's equipment becomes unequipped, with equipment id and part id both set to 0.
	/// </summary>
	public static void LostPartyMember(List<int> lostMemberIdList){
		
		MyDatabase db = MyDatabase.Instance;
		PartyCaptureTable partyCaptureTable = db.GetPartyCaptureTable();
		// The full list is read into memory before the table is cleared, so the loop works from
		// that snapshot.
		List<PartyCaptureData> list = partyCaptureTable.SelectAll();
		partyCaptureTable.DeleteAll();

		ItemCaptureTable itemCaptureTable = db.GetItemCaptureTable();
		
		
		// 現在所属してるパーティの重複したIDは再割り当てしちゃう
		int nextId = 1;
		foreach(PartyCaptureData pData in list){
			
			// Equipment is fetched by the member's old id before that id changes; after
			// renumbering, this query could no longer find it.
			List<ItemCaptureData> equippedItemList = db.GetItemCaptureTable().SelectFromEquipmentId(pData.id);
			
			bool isLost = false;

			foreach(int lostMemberId in lostMemberIdList){
				if(pData.id == lostMemberId){
					isLost = true;
					break;
				}
				
			}
			
			if(!isLost){
				// Survivors are renumbered 1, 2, 3 in list order: removing id 2 from ids 1, 2, 3
				// leaves ids 1 and 2.
				pData.id = nextId;
				partyCaptureTable.Update(pData);
				
				
				foreach(ItemCaptureData iData in equippedItemList){
					if(iData.equipmentId != pData.id){
						iData.equipmentId = pData.id;
						itemCaptureTable.Update(iData);
					}
				}
				
				nextId ++;
				
			}
			else{
				foreach(ItemCaptureData iData in equippedItemList){
					iData.equipmentId = 0;
					iData.equipmentPartsId = 0;
					itemCaptureTable.Update(iData);
				}
			}
			
		}

		if(Define.DEBUG){
			itemCaptureTable.DebugPrintDetail();
			partyCaptureTable.DebugPrint();
		}
	}

	/// <summary>
	/// Splits on periods, skips empty pieces and drops the invalid-id value: "12.40." gives 12 and
	/// 40 unless either equals DbDefine.DB_INVALID_PRIMARY_ID. int.Parse throws on any non-numeric
	/// piece.
	/// </summary>
	public static List<int> ParseIdsTextToInt(string ids){
		List<int> retList = new List<int>();
		string[] arr = ids.Split(Define.CHAR_PERIOD);
		foreach(string s in arr){
			
			if(string.IsNullOrEmpty(s)){
				continue;
			}
			
			int intId = int.Parse(s);
			if(intId != DbDefine.DB_INVALID_PRIMARY_ID){
				retList.Add( intId );
			}
		}
		return retList;
	}

	public static void CheckAndAddItem(int itemId,int itemLevel,int itemNum,int itemKindFlg,string enchantIds = "",string enchantLevels = ""){
		MyDatabase db = MyDatabase.Instance;
		ItemCaptureTable itemCaptureTable = db.GetItemCaptureTable();

		// A negative result is the overflow beyond MAX_ITEM_NUM: with a cap of 99, holding 95 and
		// gaining 10 gives -6.
		int notCountableNum = (int)Define.MAX_ITEM_NUM - (itemCaptureTable.GetCaptureItemNum(itemId) + itemNum);

		if(notCountableNum < 0){
			// The overflow is sold at once: its sell value, made positive by Abs, goes to UserData
			// exp and is saved, and itemNum drops by the same amount, so 10 becomes 4.
			int sellValue = System.Math.Abs(ItemValue.GetSellValue(db.GetItemMasterTable().SelectFromPrimaryKey(itemId).value,itemLevel) * notCountableNum);
			UserData.AddExp(sellValue);
			UserData.Save();
			itemNum += notCountableNum;
		}

		// If the item was already at the cap, itemNum ends at zero or below and nothing is added.
		if(0 < itemNum){
			itemCaptureTable.AddCaptureData(itemId,itemLevel,itemNum,itemKindFlg,enchantIds,enchantLevels);
		}
	}

	public static int GetEnchantAddNum(int itemRank){
		int[] addNumArray = {2,2,3,3,3,4,4,4,5,5,5,6,4};
		// Rank 1 maps to index 0, so rank must be 1..13; rank 4 gets 3 enchants and rank 13 gets
		// 4.
		return addNumArray[itemRank - 1];
	}



	public static void GetSingleEnchant(int itemRank,int itemLevel,int itemKindFlg,out int enchantId,out int enchantLevel){
		enchantId = 0;
		enchantLevel = 0;

		// Items of the other kind never get enchants and come back as id 0, level 0.
		if(itemKindFlg == Define.DB_OTHER_ITEM_KIND_FLG){
			return;
		}

		EnchantMasterTable enchantTable = MyDatabase.Instance.GetEnchantMasterTable();
		
		// まずは重みの合計値を求める
		int totalWeight 	= enchantTable.SumWeight();
		
		// そこから乱数を作る
		int rand = MyRandom.Get(totalWeight);
		
		// A weighted pick: the first row whose running weight total exceeds the roll wins. With
		// weights 10, 30, 60 and a roll of 25, totals 10 and 40 select the second row.
		int sum = 0;
		List<EnchantMasterData> enchantMasterList = enchantTable.SelectAll();
		
		for(int j = 0;j < enchantMasterList.Count;j++){
			EnchantMasterData enchantMaster = enchantMasterList[j];
			sum += enchantMaster.weight;
			
			if(rand < sum){
				
				enchantId = enchantMaster.id;
				enchantLevel = GetRamdomEnchantsLevel(enchantMaster.id,itemLevel);
				return;
			}
		}
	}

	public static void GetRamdomEnchants(int itemRank,int itemLevel,int itemKindFlg,out string enchantIds,out string enchantLevels){

		if(itemKindFlg == Define.DB_OTHER_ITEM_KIND_FLG){
			enchantIds = string.Empty;
			enchantLevels = string.Empty;
			return;
		}

		// The number of enchant slots comes from the item rank; each slot is rolled on its own.
		int num = GetEnchantAddNum(itemRank);

		EnchantMasterTable enchantTable = MyDatabase.Instance.GetEnchantMasterTable();


		// Rolls are drawn from 1.67 times the real total weight, so a roll at or above the real
		// total matches no row and leaves its slot at id 0 and level 0; with a total of 100 rolls
		// run up to 167.
		int virtualSumWeight = (int)((float)enchantTable.SumWeight() * 1.67f);

		int[] randNumArray = new int[num];
		for(int k = 0; k < num; k++){
			randNumArray[k] = MyRandom.Get(virtualSumWeight);
		}


		int[] enchantIdArray = new int[num];
		int[] enchantLevelArray = new int[num];

		int sum = 0;
		List<EnchantMasterData> enchantMasterList = enchantTable.SelectAll();
		
		for(int j = 0;j < enchantMasterList.Count;j++){
			EnchantMasterData enchantMaster = enchantMasterList[j];
			sum += enchantMaster.weight;

			for(int randIndex = 0;randIndex < randNumArray.Length;randIndex++){

				// A slot takes the first row whose running total passes its roll; the zero check
				// stops later rows from overwriting a slot already filled, which holds only while
				// master ids are nonzero.
				if(enchantIdArray[randIndex] == 0 && randNumArray[randIndex] < sum){
				
					enchantIdArray[randIndex] = enchantMaster.id;
					enchantLevelArray[randIndex] = GetRamdomEnchantsLevel(enchantMaster.id,itemLevel);

				}
			}
		}

		// Every slot is written out, including empty ones, so both strings always hold num
		// entries.
		enchantIds = StringUtil.ParseNumsArrayToString(enchantIdArray);
		enchantLevels = StringUtil.ParseNumsArrayToString(enchantLevelArray);
	}

	public static int GetRamdomEnchantsLevel(int enchantId,int itemLevel){
		int low;
		int high;
		GetEnchantsLevelRange(enchantId,itemLevel,out low,out high);
		
		// The level is uniform between low and high, both included: low 5 and high 11 give 5 to
		// 11.
		int rand = MyRandom.Get(high - low + 1) + low;
		
		// The HP enchant level is scaled by ten, so a roll of 7 adds 70 HP.
		if(enchantId == (int)ItemManager.EnchantKind.PLUS_HP){
			rand *= 10;
		}
		
		return rand;
	}

	/// <summary>
	/// The enchant id picks a table of base values by range, and itemLevel indexes it: low is the
	/// entry for itemLevel, high the entry range places further on. Any id up to 1000 not matched
	/// earlier uses the fixed-1 table, and ids above 1003 throw.
	/// </summary>
	public static void GetEnchantsLevelRange(int enchantId,int itemLevel,out int low,out int high){
		
		int[] base_array;
		int range;

		if(enchantId <= 100){
			// 攻撃、防御、魔撃、魔防
			base_array = new int[]{   1,   5,   9,  13,  17,  21,  25,  29,  33,  37,  41,  45,  50 };
			// Example: an id at or below 100 at itemLevel 2 gets low 5 and high 17.
			range = 3;
		}
		else if(enchantId <= 200){
			// 命中、回避、CT、魔CT、魔命中
			base_array = new int[]{   3,   3,   3,   5,   5,   5,   7,   7,   7,   9,   9,   9,  12 };
			range = 3;
		}
		else if(enchantId <= 300){
			// クリ率
			base_array = new int[]{   5,   6,   7,   8,   9,  10,  11,  12,  13,  14,  15,  16,  17,  18,  19,  20 };
			range = 6;
		}
		else if(enchantId == 301){
			// HP
			base_array = new int[]{   5,   6,   7,   8,   9,  10,  11,  12,  13,  14,  15,  16,  17,  18,  19,  20 };
			range = 6;
		}
		else if(enchantId <= 400){
			// THE結界、属性結界系
			base_array = new int[]{   1,   1,   1,   2,   2,   2,   3,   3,   3,   3,   3,   3,   5 };
			range = 3;
		}
		else if(enchantId == 401){
			// THE結界、属性結界
			base_array = new int[]{   1,   1,   2,   3,   4,   5,   5,   6,   7,   8,   9,   9,  10 };
			range = 3;
		}
		else if(enchantId == 402){
			// MAX属性結界、MAX状態異常結界
			base_array = new int[]{   0,   0,   0,   0,   0,   1,   1,   1,   1,   1,   2,   2,   2,   2,   2 };
			range = 5;
		}
		else if(enchantId == 403){
			// 状態異常結界系
			base_array = new int[]{   1,   2,   2,   2,   2,   2,   3,   3,   3,   3,   3,   4,   4,   4,   4,   5 };
			range = 6;
		}
		else if(enchantId == 501){
			// 被ガード
			base_array = new int[]{   5,   5,   5,   5,   5,   5,   5,   5,   5,   5 };
			// A range of 0 makes low equal high, so these enchants always roll the same level.
			range = 0;
		}
		else if(enchantId == 502){
			// 被逃走率アップ
			base_array = new int[]{  10,  10,  10,  10,  10,  10,  10,  10,  10,  10 };
			range = 0;
		}
		else if(enchantId == 601 || enchantId == 602){
			// 与ダメアップ、与回復アップ
			base_array = new int[]{   3,   3,   3,   4,   4,   4,   5,   5,   5,   6,   6,   6,   7};
			range = 3;
		}
		else if(enchantId == 603){
			// 追加効果発生率アップ
			base_array = new int[]{   3,   3,   3,   4,   4,   4,   5,   5,   5,   6,   6,   6,   7};
			range = 3;
		}
		else if(enchantId == 604){
			// クリダメ率アップ
			base_array = new int[]{   10,  10,  10,  20,  20,  20,  30,  30,  30,  40,  40,  40,  50 };
			range = 3;
		}
		else if(enchantId == 701){
			// 被ダメ軽減
			base_array = new int[]{   3,   3,   3,   4,   4,   4,   5,   5,   5,   6,   6,   6,   7 };
			range = 3;
		}
		else if(enchantId == 702){
			// 被回復量アップ
			base_array = new int[]{   3,   3,   3,   4,   4,   4,   5,   5,   5,   6,   6,   6,   7 };
			range = 3;
		}
		else if(enchantId == 801){
			// 吸収システム
			base_array = new int[]{   2,   2,   2,   4,   4,   4,   6,   6,   6,   8,   8,   8,  10 };
			range = 3;
		}
		else if(enchantId == 802){
			// 再生システム
			base_array = new int[]{   2,   2,   2,   4,   4,   4,   6,   6,   6,   8,   8,   8,  10 };
			range = 3;
		}
		else if(enchantId <= 1000){
			// 与 : 素早さ。　与 : 魔素早さ　与 : 最大HP　与 : 3色
			base_array = new int[]{   1,   1,   1,   1,   1,   1,   1,   1,   1,   1 };
			range = 0;
		}
		else if(enchantId == 1001 || enchantId == 1002){
			// ドロップ、レアドロ
			base_array = new int[]{   3,   3,   3,   4,   4,   4,   5,   5,   5,   6,   6,   6,   7 };
			range = 3;
		}
		else if(enchantId == 1003){
			// 経験値UP
			base_array = new int[]{   3,   3,   3,   4,   4,   4,   5,   5,   5,   6,   6,   6,   7 };
			range = 3;
		}
		else{
			throw new System.Exception();
		}



		// itemLevel must be at least 1, and itemLevel - 1 + range must stay below the table
		// length, so a 13-entry table with range 3 allows item levels up to 10.
		low = base_array[itemLevel - 1];
		high = base_array[itemLevel - 1 + range];
	}

}
