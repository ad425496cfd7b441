/*
 * Column-name strings for the VIP rank table and the VIP package table. Each table also carries a
 * fixed count beside its keys: max_lv at 10 for ranks and ItemCount at 3 for packages. The rank
 * keys cover purchase amounts, reset counts for various contents and stores, maximum entry counts,
 * and bonus settings.
 */
using UnityEngine;
using static Fensanix.ANewGDR;
using Fensanix;

namespace Torvaria {
public static class VipTableKey {
	public static readonly int max_lv = 10;

	/// <summary>
	/// Most rank keys end in _reset_count or _max and pair one content with a limit per rank.
	/// </summary>
	public static readonly string rank_id = "rank_id";
	public static readonly string buy_crystal = "buy_crystal";
	public static readonly string gold_reset_count = "gold_reset_count";
	public static readonly string ticket_reset_count = "ticket_reset_count";
	public static readonly string hard_reset_count = "hard_reset_count";
	public static readonly string skill_reset_count = "skill_reset_count";
	public static readonly string arena_reset_count = "arena_reset_count";
	public static readonly string arena2_reset_count = "arena2_reset_count"; 
	public static readonly string store_reset_count = "store_reset_count";	
	public static readonly string arena_store_reset_count = "arena_store_reset_count";	
	public static readonly string arena2_store_reset_count = "arena2_store_reset_count";	
	public static readonly string guild_store_reset_count = "guild_store_reset_count";	
	public static readonly string crystal_bonus = "crystal_bonus";	
	public static readonly string rare_store_open = "rare_store_open";	
	public static readonly string random_task = "random_task";	
	//
	// 스테이지 갯수 증가
	// 
	public static readonly string hard_max = "hard_max";
	public static readonly string skill_max = "skill_max";
	public static readonly string arena_max = "arena_max";
	public static readonly string arena2_max = "arena2_max";
	public static readonly string task_max = "task_max";	

	// 보너스 초기화 관련
	public static readonly string bonus_contents_reset = "bonus_contents_reset";
}

public static class VipPackageTableKey {
	/// <summary>
	/// ItemCount is a fixed count of 3 and not a column name.
	/// </summary>
	public static readonly int ItemCount = 3;
	public static readonly string id = "id";
	public static readonly string crystal = "crystal";
	public static readonly string crystal_sale = "crystal_sale";
	public static readonly string sale_perc = "sale_perc";
	public static readonly string item = "item";
	/// <summary>
	/// The key begins with an underscore, unlike every other key here, and lookups must use it
	/// exactly as written.
	/// </summary>
	public static readonly string _count = "_count";
	public static readonly string gold = "gold";
	
}
}
