/*
 * Derives per-unit store prices and produces price and bonus-percentage text for purchase offers.
 * Awake restores cached per-unit prices of grabs and coins from SaveSystem. It then computes fresh
 * ones from the 25-grab and 500-coin offers, either immediately or once the IAP manager reports
 * initialization, and saves them again. get_product_savings compares an offer's units per price
 * with that per-unit price to get the percentage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InAppProductsInfo : MonoBehaviourSingleton<InAppProductsInfo> 
{
	private Dictionary< string, string > m_product_prices = new Dictionary<string, string>();
	
	/// <summary>
	/// Null means the per-unit price is not yet known; it is filled from save data or from the
	/// store.
	/// </summary>
	private static float? s_coins_base_value = null;
	private static float? s_grabs_base_value = null;
	
	[SerializeField]
	private int m_long_string_length = 10;
	[SerializeField]
	private int m_longest_string_length = 13;
	[SerializeField]
	private float m_long_str_character_size = 0.03f;
	[SerializeField]
	private float m_longest_str_character_size = 0.025f;
	
	private static Action s_callback;

	private const string PATH_TO_COST_TEXT = "Buy/Cost/CostText";
	private const string PATH_TO_SAVINGS_TEXT = "Savings/SavingsText";
	private const string PATH_TO_SHOP_ITEM = "Buy/ItemButton";
	
	private void Awake()
	{
		Instance = this;
		
		DontDestroyOnLoad(this);
		
		load_iap_info();
		
		if( IAPManager.Instance.ReadyForPurchases )
		{
			product_list_received();
		}
		else
		{
			// Subscribed only when the store is not ready yet; product_list_received also returns
			// early if the store is still not ready.
			IAPManager.on_initialized_event += product_list_received;
		}
	}
	
	static void product_list_received()
	{
		if(!IAPManager.Instance.ReadyForPurchases)
		{
			return;
		}
		
		IAPOffer offer = IAPManager.Instance.get_offer_by_name("25_grabs");
		if(offer != null)
		{	
			s_grabs_base_value = parse_price_string(offer.Price)/25.0f; //since we know exactly how many this gives, don't need to do all the division
		}

		offer = IAPManager.Instance.get_offer_by_name("500_coins");
		if(offer != null)
		{	
			s_coins_base_value = parse_price_string(offer.Price)/500.0f; //since we know exactly how many this gives, don't need to do all the division
		}
		
		save_iap_info();
	}
	
	public static string get_product_price(string product_name)
	{
		IAPOffer offer = IAPManager.Instance.get_offer_by_name(product_name);
		if(offer != null)
		{
			float value = parse_price_string(offer.Price);
			return value.ToString();
		}

		return string.Empty;
	}
	
	public static string get_product_savings(string product_name)
	{
		bool is_coins = product_name.ToLower().Contains("grabs");
		// The flag is true for names containing "grabs" and then selects the grabs per-unit price;
		// a missing value is recomputed only when the store is ready, and otherwise the method
		// returns an empty string.
		if(is_coins? !s_grabs_base_value.HasValue : !s_coins_base_value.HasValue)
		{
			if(!IAPManager.Instance.ReadyForPurchases)
			{
				return string.Empty;
			}
			
			product_list_received();
		}
		
		IAPOffer offer = IAPManager.Instance.get_offer_by_name(product_name);
		if(offer != null)
		{
			float cost = parse_price_string(offer.Price);
			
			// Example: 25 grabs at 0.99 gives a per-unit price of 0.0396; a 100-grab offer at 2.99
			// gives 100/2.99 times 0.0396, about 1.3244, and (1.3244 - 1) times 100 rounded up
			// gives "33%\nFREE".
			return compute_savings_percentage(get_purchase_amount(product_name)/cost, is_coins? s_grabs_base_value.Value : s_coins_base_value.Value).ToString() + "%\nFREE";
		}
		
		return string.Empty;
	}
	
	public static int get_purchase_amount(string product_name)
	{
		IAPOffer offer = IAPManager.Instance.get_offer_by_name(product_name);
		if(offer != null)
		{
			Dictionary< string, int> offer_info = offer.consumable_info;
			int amount = 0;
			
			// TryGetValue leaves amount at 0 on failure, so an offer with neither key yields 0.
			if(!offer_info.TryGetValue("Coins", out amount))
			{
				offer_info.TryGetValue("Grabs", out amount);
			}
			
			return amount;
		}
		
		return 0;
	}
	
	private static int compute_savings_percentage(float value_a, float value_b)
	{
		return Mathf.CeilToInt(((value_a*value_b) - 1.0f)*100.0f);
	}
	
	private static void load_iap_info()
	{		
		if(SaveSystem.has_key("m_grabs_base_value"))
		{
			s_grabs_base_value = SaveSystem.get_float("m_grabs_base_value", 1.0f);
		}
		
		if(SaveSystem.has_key("m_coins_base_value"))
		{
			s_coins_base_value = SaveSystem.get_float("m_coins_base_value", 1.0f);
		}
	}
	
	private static void save_iap_info()
	{
		if(s_grabs_base_value.HasValue)
		{
			SaveSystem.set_float("m_grabs_base_value", s_grabs_base_value.Value);
		}
		
		if(s_coins_base_value.HasValue)
		{
			SaveSystem.set_float("m_coins_base_value", s_coins_base_value.Value);
		}
	}
	
	private static float parse_price_string(string price_string)
	{
		if(price_string == null)
		{
			return 0.0f;
		}
		
		float ret_float = 0.0f;
		// Drops one leading character after each failed parse until the rest parses, so "$0.99"
		// fails and then "0.99" gives 0.99; it returns 0 if nothing parses.
		for(int attempt = 0; attempt < price_string.Length; price_string = price_string.Remove(0, 1), attempt++)
		{
			if(float.TryParse(price_string, out ret_float))
			{
				return ret_float;
			}
		}
		
		return 0.0f;
	}
}
