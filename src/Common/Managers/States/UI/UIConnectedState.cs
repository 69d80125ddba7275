// A state with a view: StartState instantiates the connector prefab, FinishState destroys it, and
// while another state is pushed over it the view is hidden (unless hideUiOnPause is false).
using UnityEngine;

namespace Common.Managers.States.UI
{
    public class UIConnector : MonoBehaviour
    {
    }

    public class UIConnectedState<T> : State where T : UIConnector
    {
        public GameObject connectorPrefab;

        protected GameObject instantiatedPrefab;
        protected T connector;

        protected virtual bool hideUiOnPause
        {
            get
            {
                return true;
            }
        }

        public override void StartState(StartParameter startParameter)
        {
            instantiatedPrefab = Instantiate(connectorPrefab, transform);
            connector = instantiatedPrefab.GetComponent<T>();
            InitConnector();
        }

        protected virtual void InitConnector()
        {
        }

        public override void FinishState()
        {
            if (instantiatedPrefab != null)
            {
                Destroy(instantiatedPrefab);
            }
            instantiatedPrefab = null;
        }

        public override void FreezeState()
        {
            if (hideUiOnPause && instantiatedPrefab != null)
            {
                instantiatedPrefab.SetActive(false);
            }
        }

        public override void UnfreezeState()
        {
            if (instantiatedPrefab != null)
            {
                instantiatedPrefab.SetActive(true);
            }
        }
    }
}
