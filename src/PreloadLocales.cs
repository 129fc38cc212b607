/*
 * In Awake, parses each listed TextAsset and passes its rows to the manager under its category.
 */
using System.Collections.Generic;

using UnityEngine;

// preloads locale text from Unity assets into the locale manager
public class PreloadLocales : MonoBehaviour
{
    [System.Serializable]
    public class CategoryAsset
    {
        public LocManager.Categories category;
        public TextAsset asset;
    }

    public List<CategoryAsset> assetStrings = new List<CategoryAsset>();

    void Awake()
    {
        foreach(CategoryAsset assetPair in assetStrings)
        {
            List<LocManager.LanguageStrings> newList;
            if(LocManager.Parse(assetPair.asset, out newList))
            {
                // Add keeps any list the category already has, so this fills only categories that
                // are not yet loaded.
                LocManager.Instance.Add(assetPair.category, newList);
            }
        }
    }
}
