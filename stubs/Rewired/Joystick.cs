// Stand-in for Rewired's Joystick: a controller the host gives to a player (player.controllers.AddController); vibration requests are kept in fields a run can read.
namespace Rewired
{
    public class Joystick
    {
        public readonly int id;
        public string name;
        public bool supportsVibration = true;
        public readonly float[] MotorLevels = new float[2];
        public readonly float[] MotorDurations = new float[2];
        public int VibrationCount;

        public Joystick(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int vibrationMotorCount => MotorLevels.Length;

        public void SetVibration(int motorIndex, float motorLevel)
        {
            SetVibration(motorIndex, motorLevel, 0f);
        }

        /// <summary>
        /// Here a request is only stored and counted, and an out-of-range motor is ignored, whereas
        /// Rewired's joystick sends it to the device.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= MotorLevels.Length)
            {
                return;
            }
            MotorLevels[motorIndex] = motorLevel;
            MotorDurations[motorIndex] = duration;
            VibrationCount++;
        }

        public float GetVibration(int motorIndex)
        {
            return motorIndex >= 0 && motorIndex < MotorLevels.Length ? MotorLevels[motorIndex] : 0f;
        }

        public void StopVibration()
        {
            for (int i = 0; i < MotorLevels.Length; i++)
            {
                MotorLevels[i] = 0f;
                MotorDurations[i] = 0f;
            }
        }
    }
}
