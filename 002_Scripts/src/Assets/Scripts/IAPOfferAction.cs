using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names an offer action: the offer list refers to the action by this name (e.g. "Coins" for IAPOffer_Coins).
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class IAPOfferActionNameAttribute : Attribute
{
    public string Name { get; private set; }

    public IAPOfferActionNameAttribute(string name)
    {
        Name = name;
    }
}

/// <summary>
/// What an offer gives when bought. Each action class carries an IAPOfferActionNameAttribute; create() finds the
/// class by that name and initializes it with the value the offer list gives it.
/// </summary>
public abstract class IAPOfferAction
{
    private static Dictionary<string, Type> s_action_types;

    public string Name { get; private set; }

    public abstract bool initialize(string val);

    public abstract void unlock_from_purchase();

    public static IAPOfferAction create(string name, string val)
    {
        if (s_action_types == null)
        {
            s_action_types = new Dictionary<string, Type>();
            foreach (Type type in typeof(IAPOfferAction).Assembly.GetTypes())
            {
                if (type.IsAbstract || !typeof(IAPOfferAction).IsAssignableFrom(type))
                {
                    continue;
                }

                var attribute = (IAPOfferActionNameAttribute)Attribute.GetCustomAttribute(type, typeof(IAPOfferActionNameAttribute));
                if (attribute != null)
                {
                    s_action_types[attribute.Name] = type;
                }
            }
        }

        Type action_type;
        if (!s_action_types.TryGetValue(name, out action_type))
        {
            Debug.LogError("IAPOfferAction: no action is named \"" + name + "\"");
            return null;
        }

        var action = (IAPOfferAction)System.Activator.CreateInstance(action_type);
        action.Name = name;
        if (!action.initialize(val))
        {
            Debug.LogError("IAPOfferAction: \"" + name + "\" cannot be initialized with \"" + val + "\"");
            return null;
        }

        return action;
    }
}

/// <summary>
/// An action that gives an amount of something (coins, grabs); the offer can be bought again and again.
/// </summary>
public abstract class IAPOfferActionConsumable : IAPOfferAction
{
    public abstract int get_num_consumables();

    /// <summary>
    /// Unlocks a bought consumable: the purchase is consumed at the store, so that the offer can be bought again,
    /// then the action's own unlock runs.
    /// </summary>
    public void unlock_from_purchase(IAPOffer offer)
    {
        Store.consume(offer.Name);
        unlock_from_purchase();
    }
}

/// <summary>
/// An action that unlocks something for good (the Space machine, no ads). unlock_from_update runs on start for an
/// entitlement the store says is owned.
/// </summary>
public abstract class IAPOfferActionEntitlement : IAPOfferAction
{
    public abstract bool unlock_from_update();

    protected abstract bool is_entitlement_unlocked();

    public abstract string get_entitlement_description();

    public bool can_purchase()
    {
        return !is_entitlement_unlocked();
    }
}
