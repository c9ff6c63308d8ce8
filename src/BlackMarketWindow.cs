/*
 * Shop modal that shows a black market's artifacts to a customer army. UpdateArtifacts walks the
 * market's artifact list in step with _slots and clears each slot. For an artifact that is
 * present, it shows the price and a clickable item; an empty entry hides the price and the ribbon.
 * A successful purchase rebuilds every slot, while a failed one plays an insufficient-resources
 * effect on the price label.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;
using UnityEngine.UI;


public class BlackMarketWindow : ModalWindow
{
    [System.Serializable]
    public struct UIArtefactSlot
    {
        public Text _price;

        public GameObject _ribbon;

        public Transform _slot;
    }


    public static BlackMarketWindow Create(BlackMarketController market, ArmyController customer)
    {
        BlackMarketWindow modal = ModalWindow.CreateModal<BlackMarketWindow>("blackMarketWindowPrefab");
        modal._market = market;
        modal._customer = customer;
        modal.UpdateArtifacts();
        return modal;
    }

    private void UpdateArtifacts()
    {
        // Market entries and _slots are paired by position, so _slots needs at least as many
        // entries as the market returns.
        int index = 0;
        ReadOnlyCollection<Artifact> artifacts = _market.GetArtifacts();
        foreach (var artifact in artifacts)
        {
            // Both slot and artifact are declared inside the loop, so the buy lambda below
            // captures each iteration's own artifact and price label.
            var slot = _slots[index];
            bool isArtifactAvailable = artifact != null;
            slot._price.gameObject.SetActive(isArtifactAvailable);
            slot._ribbon.gameObject.SetActive(isArtifactAvailable);

            UnityHelper.DestroyChildren(slot._slot);

            if (isArtifactAvailable)
            {
                int price = _market.GetArtifactPrice(artifact);
                slot._price.GetComponent<Text>().text = price.ToString();

                PlayerController player = _customer.GetOwner();
                Modal.ArtifactItem.Create(slot._slot, artifact, price, () => OnBuy(artifact, slot._price.gameObject));
            }
            index++;
        }
    }


    private void OnBuy(Artifact artifact, GameObject price)
    {
        if (_market.BuyArtifact(artifact, _customer))
            UpdateArtifacts();
        else
            FX.IntervalEffect.Create<FX.InsufficientResourcesEffect>(price);
    }

    public List<UIArtefactSlot> _slots;

    private ArmyController _customer;

    private BlackMarketController _market;
}
