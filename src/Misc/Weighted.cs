namespace PortraitAPI.Misc
{
    // Base of what is picked at random by weight (see IEnumerableExtension.RandomWeightedIndex)
    [System.Serializable]
    public class Weighted
    {
        // An item whose data gives no weight keeps this one, so that it can still be picked
        public int Weight = 1;
    }
}
