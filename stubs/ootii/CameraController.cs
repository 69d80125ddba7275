// Stand-in for ootii's Camera Controller: its motors run one after another, each for its time,
// and each motor that starts sends a CameraMessage to the listeners.
using System;
using System.Collections.Generic;
using UnityEngine;
using com.ootii.Messages;

namespace com.ootii.Messages
{
    public interface IMessage
    {
    }
}

namespace com.ootii.Cameras
{
    [Serializable]
    public class CameraMotor
    {
        public string Name;
        public float time;
    }

    public class CameraMessage : IMessage
    {
        public CameraMotor Motor;
    }

    public class CameraController : MonoBehaviour
    {
        public List<CameraMotor> motors = new List<CameraMotor>();
        public Action<IMessage> onMotorActivated;

        private int current = -1;
        private float left;

        private void Update()
        {
            left -= Time.deltaTime;
            if (left > 0f || current + 1 >= motors.Count)
            {
                return;
            }
            current++;
            left = motors[current].time;
            if (onMotorActivated != null)
            {
                onMotorActivated(new CameraMessage { Motor = motors[current] });
            }
        }
    }
}
