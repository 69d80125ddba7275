/*
 * Starts world creation and then hands control to gameplay. It makes the "Gameplay" scene active
 * and picks where the sector and player start position come from. It then sets the biome materials
 * and starts creation on the WorldSupervisor singleton. Finally it switches the state machine to
 * GameplayState. InitializationStateStartParam carries a caller-chosen world config, sector and
 * start position (the test world).
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Common.Utility;
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using BrarimexCommon;
using Common.Waterfall;
using Analytics;
using BrarimexCore;
using Random = System.Random;

namespace Menu
{
    public class InitializationStateStartParam : StartParameter
    {
        public WorldCreatorConfig worldConfig;
        public WorldGenerator.SectorAsset sectorAsset;
        public string worldName;

        public Vector3 startingPlayerPosition;

        public InitializationStateStartParam(WorldCreatorConfig worldConfig, WorldGenerator.SectorAsset sectorAsset, string worldName, Vector3 startingPlayerPosition)
        {
            this.worldConfig = worldConfig;
            this.sectorAsset = sectorAsset;
            this.worldName = worldName;
            this.startingPlayerPosition = startingPlayerPosition;
        }
    }

    public class InitializationState : LowPolyState<InitializationStateConnector>
    {
        public override void StartState(StartParameter parameter)
        {
			base.StartState (parameter);

			// The active scene is set first so that objects created during world creation are
			// placed in the Gameplay scene.
			SceneManager.SetActiveScene( SceneManager.GetSceneByName( "Gameplay" ) );

            InitializationStateStartParam startParam = parameter as InitializationStateStartParam;

            // A passed parameter's config, sector and start position win; without one, a registered
            // WorldManager's current world, else default creation.
            if (startParam == null && Manager.Contains<WorldManager>())
            {
                var world = Manager.Get<WorldManager>();
                // Uses the current world's own biome materials; the two branches below use the
                // supervisor's default set.
                WorldSupervisor.instance.SetBiomMaterialsConfig(world.currentWorld.biomMaterialsConfig);
                WorldSupervisor.instance.InitializeWorldCreation(world.currentWorld.sector, world.currentWorld.world.playerStartingPosition);
            }
            else if (startParam == null)
            {
                WorldSupervisor.instance.SetBiomMaterialsConfig(WorldSupervisor.instance.biomMaterials.biomMaterialsConfig);
                WorldSupervisor.instance.InitializeWorldCreation();
            }
            else
            {
                WorldSupervisor.instance.SetBiomMaterialsConfig(WorldSupervisor.instance.biomMaterials.biomMaterialsConfig);
                WorldSupervisor.instance.InitializeWorldCreation(startParam.sectorAsset, startParam.startingPlayerPosition, startParam.worldConfig);
            }

            // The switch to gameplay happens in the same call, right after world creation is
            // started.
            Manager.Get<Common.Managers.StateMachineManager>().SetState<GameplayState>(new GameplayStateStartParameter());
        }
		
		/// <summary>
		/// Returns the same value as the base, true, so a banner may show on this screen.
		/// </summary>
		protected override bool ShowsBanner {
			get {
				return true;
			}
		}
    }
}
