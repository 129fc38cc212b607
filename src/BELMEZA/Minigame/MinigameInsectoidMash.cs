/*
 * Spawns a difficulty-scaled number of bug prefabs on distinct grid slots, then wins once every
 * spawned bug reports it has popped. Each region offers one slot for every pairing of its x and y
 * positions. Each bug receives this game in Init and calls BugPulled back, which rescans the whole
 * set. GetFlickedBugRotation gives bugs a random z rotation value within the tuned range.
 */
using System.Collections.Generic;
using UnityEngine;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    /// <summary>
    /// A region's slots are the cross product of its arrays, so 3 x values and 2 y values give 6
    /// slots.
    /// </summary>
    [System.Serializable]
    public class BugRegionInfo
    {
        public float[] xPositions;
        public float[] yPositions;
    }

    public class MinigameInsectoidMash : MiniGame
    {
        [Header("Winter Yeti - Hierarchy & Prefabs")]
        [SerializeField] private GameObject[] bugPrefabs;
        [SerializeField] private Transform spawnParent;

        [Header("Winter Yeti - Tuning")]
        [SerializeField] private BugRegionInfo[] bugRegions;
        [SerializeField] private ScaledFloat bugsToSpawn = new ScaledFloat(4, 10, 13);
        [SerializeField] private float bugFlickedRotateSpeedMin = 180;
        [SerializeField] private float bugFlickedRotateSpeedMax = 360;

        private InsectoidMashBug[] bugs;

        protected override void InitGame()
        {
            base.InitGame();
            bugsToSpawn.UpdateScaling(GameStateManager.Instance.Difficulty);

            HashSet<Vector3> invalidPositions = new HashSet<Vector3>();
            List<InsectoidMashBug> newBugs = new List<InsectoidMashBug>();

            // Counting every slot caps the spawn count, so the retry loop below can always find a
            // free slot; two regions of 3x2 and 2x2 give 10.
            int maxPositions = 0;
            for (int r = 0; r < bugRegions.Length; ++r)
            {
                for (int x = 0; x < bugRegions[r].xPositions.Length; ++x)
                {
                    for (int y = 0; y < bugRegions[r].yPositions.Length; ++y)
                        ++maxPositions;
                }
            }

            //iterate
            float numBugsToSpawn = Mathf.Min(bugsToSpawn.CurrentVal, maxPositions);
            // spawnCount advances only when a bug is placed, so a rejected duplicate slot simply
            // retries with new random picks.
            for (int spawnCount = 0; spawnCount < numBugsToSpawn; ) {
                //calculate pos - quit if we've got enough
                int regionIndex = Random.Range(0, bugRegions.Length);
                BugRegionInfo region = bugRegions[regionIndex];
                // The key packs the x index, y index and region index into one Vector3, so the
                // same cell in different regions counts as a different slot.
                Vector3 slot = new Vector3(Random.Range(0, region.xPositions.Length), Random.Range(0, region.yPositions.Length), regionIndex);
                // HashSet.Add returns false when the slot is already taken.
                bool valid = invalidPositions.Add(slot);

                if (valid)
                {
                    //instantiate bug
                    GameObject bugObj = GameObject.Instantiate(bugPrefabs[Random.Range(0, bugPrefabs.Length)], spawnParent);
                    InsectoidMashBug bugScript = bugObj.GetComponent<InsectoidMashBug>();
                    // Every prefab must carry the bug component; if one lacks it, initialisation
                    // stops with an exception.
                    if (bugScript == null)
                        throw new UnityException("Could not find WinterYetiBug component attached to '" + bugObj.name + "'");

                    //init bug
                    bugScript.Init(this, spawnParent, region.xPositions[(int)slot.x], region.yPositions[(int)slot.y]);

                    //register
                    newBugs.Add(bugScript);

                    //set sorting order
                    SVGImporter.SVGRenderer renderer = bugScript.GetComponentInChildren<SVGImporter.SVGRenderer>();
                    // Later bugs draw above earlier ones, starting at sorting order 1.
                    if (renderer != null)
                        renderer.sortingOrder = spawnCount + 1;

                    ++spawnCount;
                }
            }

            // This array is the set that BugPulled checks for completion.
            bugs = newBugs.ToArray();
        }

        public void BugPulled(InsectoidMashBug _bug)
        {
            //check if all are popped
            bool allPopped = true;
            // The argument is ignored: every bug is checked, and the first call that finds all of
            // them popped wins the game.
            for (int b = 0; b < bugs.Length; ++b)
            {
                if (!bugs[b].Popped)
                {
                    allPopped = false;
                    break;
                }
            }

            if (allPopped)
                GameSucceeded();
        }

        public Vector3 GetFlickedBugRotation()
        {
            // Picks a random z component between the min and max (defaults 180 to 360); how it is
            // applied is up to the calling bug.
            return new Vector3(0, 0, Random.Range(bugFlickedRotateSpeedMin, bugFlickedRotateSpeedMax));
        }
    }
}
