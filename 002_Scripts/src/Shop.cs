/*
 * Serializable Unity dictionary mapping each shop tab to its GameObject.
 */
using System;
using UnityEngine;


[Serializable]
public class DictionaryShopTabItems : UnitySerializableDictionary<ShopScreen.ShopTab, GameObject> {}
