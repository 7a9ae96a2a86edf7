/*
 * Shows a single LevelReward by switching on exactly one icon (a card per rarity, energy, gem,
 * coin or rank) and filling the amount and title labels. Awake saves the title label's starting
 * text. Each SetupDisplay call first resets the rank icon, the title and the amount label, then
 * picks a branch by reward type. Each branch sets every icon it covers explicitly, so reusing the
 * panel for another reward leaves no stale icon showing. A null reward or an unhandled type hides
 * the whole object.
 */
using UnityEngine;

public class LevelRewardDisplay : MonoBehaviour {

    /// <summary>
    /// One icon per card rarity, paired with rarities in the card branch of SetupDisplay. These
    /// four, along with energy, gem and coin, are used without null checks and must be assigned.
    /// </summary>
    public GameObject card_C;
    public GameObject card_U;
    public GameObject card_R;
    public GameObject card_E;
    public GameObject energy;
    public GameObject gem;
    public GameObject coin;
    public GameObject rank;

    public UILabel amountLabel;
    public UILabel titleLabel;
    /// <summary>
    /// Title text restored at the start of every SetupDisplay. Only the rank branch replaces it.
    /// </summary>
    private string defaultTitle;

    void Awake(){
        if(titleLabel != null){
            defaultTitle = titleLabel.text;
        }
    }

    public void SetupDisplay(LevelReward reward){

        // The reset steps come before the null check, so even a hidden panel is left in its
        // default state.
        if (rank != null) {
            rank.SetActive(false);
        }

        if (titleLabel != null){
            titleLabel.text = defaultTitle;
        }

        if (amountLabel != null) {
            amountLabel.gameObject.SetActive(false);
        }

        if (reward == null) {
            gameObject.SetActive(false);
            return;
        }
        else if (reward.rewardType == RewardType.Rank1 
            || reward.rewardType == RewardType.Rank2 
            || reward.rewardType == RewardType.Rank3) 
        {
            // All three rank types share one view: a fixed title, the rank icon, and no amount.
            if (titleLabel != null)
            {
                titleLabel.text = "Increase Rank for";
            }

            if (rank != null) {
                rank.SetActive(true);
            }

            energy.SetActive(false);
            coin.SetActive(false);
            gem.SetActive(false);
            card_C.SetActive(false);
            card_U.SetActive(false);
            card_R.SetActive(false);
            card_E.SetActive(false);

            gameObject.SetActive(true);
        } else if (reward.rewardType == RewardType.Gems)
        {

            // Gem and gold rewards show `rewardAmount` next to their icon.
            if (amountLabel != null)
            {
                amountLabel.gameObject.SetActive(true);
                amountLabel.text = reward.rewardAmount.ToString();
            }


            energy.SetActive(false);
            coin.SetActive(false);
            gem.SetActive(true);
            card_C.SetActive(false);
            card_U.SetActive(false);
            card_R.SetActive(false);
            card_E.SetActive(false);

            gameObject.SetActive(true);
        }
        else if(reward.rewardType == RewardType.Gold)
        {

            if (amountLabel != null)
            {
                amountLabel.gameObject.SetActive(true);
                amountLabel.text = reward.rewardAmount.ToString();
            }

            energy.SetActive(false);
            coin.SetActive(true);
            gem.SetActive(false);
            card_C.SetActive(false);
            card_U.SetActive(false);
            card_R.SetActive(false);
            card_E.SetActive(false);

            gameObject.SetActive(true);
        }
        else if(reward.rewardType == RewardType.Energy)
        {

            if(amountLabel != null){
                amountLabel.gameObject.SetActive(true);
                // Energy rewards ignore `rewardAmount` and show the current maximum energy plus 2.
                // A maximum of 10 shows "12".
                amountLabel.text = (SinglePlayerEnergyManager.Instance.GetCurrentMaxEnergy() + 2).ToString();
            }

            energy.SetActive(true);
            coin.SetActive(false);
            gem.SetActive(false);
            card_C.SetActive(false);
            card_U.SetActive(false);
            card_R.SetActive(false);
            card_E.SetActive(false);

            gameObject.SetActive(true);
        } else if (reward.rewardType == RewardType.Card) {

            // A specific card's rarity is looked up by name and written back onto the reward
            // object itself. The name must resolve to a card, or `card.cardRarity` throws.
            if (reward.cardRewardType == CardRewardType.Specific) {
                Card card = CardUtil.GetCardForName(reward.specificCardName);
                reward.rewardCardRarity = card.cardRarity;
            }


            // Turns on exactly the one icon that matches the rarity. A rarity outside these four
            // leaves the card icons as they were.
            if (reward.rewardCardRarity == CardRarity.Common) {
                card_C.SetActive(true);
                card_U.SetActive(false);
                card_R.SetActive(false);
                card_E.SetActive(false);
            } else if (reward.rewardCardRarity == CardRarity.Uncommon) {
                card_C.SetActive(false);
                card_U.SetActive(true);
                card_R.SetActive(false);
                card_E.SetActive(false);
            } else if (reward.rewardCardRarity == CardRarity.Rare) {
                card_C.SetActive(false);
                card_U.SetActive(false);
                card_R.SetActive(true);
                card_E.SetActive(false);
            } else if (reward.rewardCardRarity == CardRarity.Epic) {
                card_C.SetActive(false);
                card_U.SetActive(false);
                card_R.SetActive(false);
                card_E.SetActive(true);
            }

            energy.SetActive(false);
            coin.SetActive(false);
            gem.SetActive(false);

            gameObject.SetActive(true);
        } else {
            // Reward types with no branch above hide the panel.
            gameObject.SetActive(false);
        }
    }

}
