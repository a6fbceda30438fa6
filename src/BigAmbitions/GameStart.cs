using System.Collections.Generic;
using BigAmbitions.Characters.Skills;
using BigAmbitions.Factories;
using BigAmbitions.Factories.Recipes;
using BigAmbitions.Factories.Workstations;
using BigAmbitions.GameAnalytics;
using BigAmbitions.InteriorDesigner.InteriorElements;
using BigAmbitions.Items;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BigAmbitions
{
    /// <summary>
    /// Loads the game data into the helpers that hold it and starts the services, before the first
    /// scene loads.
    /// </summary>
    public static class GameStart
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnBeforeSceneLoad()
        {
            ItemsGetter.OnItemsLoaded(LoadAll<Item>(ItemsGetter.AddressableLabel));
            SkillHelper.OnSkillDataLoaded(LoadAll<SkillData>(SkillHelper.AddressableLabel));
            FactoriesHelper.OnRecipesLoaded(LoadAll<Recipe>(FactoriesHelper.AddressableLabel));
            FactoryWorkstationHelper.OnFactoryWorkstationsLoaded(LoadAll<FactoryWorkstation>(FactoryWorkstationHelper.AddressableLabel));
            InteriorElementsHelper.Init();
            InteriorElement.SetShadowOnlyMaterial(Addressables.LoadAssetAsync<Material>("ShadowOnlyMaterial").WaitForCompletion());
            UnityInitialization.Initialize("production");
            GameCrashReportHelper.ApplyCrashConsent();
        }

        /// <summary>
        /// Every asset under the label; WaitForCompletion blocks until they have loaded.
        /// </summary>
        static IList<T> LoadAll<T>(string label) =>
            Addressables.LoadAssetsAsync<T>(label, null).WaitForCompletion();
    }
}
