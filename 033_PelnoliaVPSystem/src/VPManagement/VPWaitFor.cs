using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Counts waiting time reported by the caller against a timeout; it does not measure time
    /// itself.
    /// </summary>
    public class VPWaitFor
    {
        /// <summary>
        /// 대기시간 초과 여부를 판단하고 설정하는 값입니다.
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 프로퍼티가 갱신될 때까지의 시간을 계산하는 값입니다..
        /// </summary>
        private int _duration;

        /// <summary>
        /// 설정한 제한시간을 반환합니다.
        /// </summary>
        public TimeSpan TimeOutTime { get; private set; }

        /// <summary>
        /// 기다린 시간을 반환합니다.
        /// </summary>
        public int Duration
        {
            get { return _duration; }
        }

        /// <summary>
        /// 제한시간을 초과했는지를 반환합니다.
        /// </summary>
        public bool TimeoutOccurred
        {
            get
            {
                // Duration is in ms, so e.g. a 10 s timeout is reached once the summed calls reach
                // 10000.
                return _duration >= TimeOutTime.TotalMilliseconds;
            }
        }

        /// <summary>
        /// 새 클래스의 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="timeoutTime">설정할 제한시간입니다.</param>
        public VPWaitFor(TimeSpan timeoutTime)
        {
            // Any timeout below 10 ms, including zero and negative values, becomes 10 s (10000
            // ms), not 10 ms.
            if (timeoutTime.TotalMilliseconds < 10)
                timeoutTime = TimeSpan.FromSeconds(10);

            this.TimeOutTime = timeoutTime;
        }

        /// <summary>
        /// 기다린 시간을 더합니다.
        /// </summary>
        /// <param name="msec">기다린 시간으로 더할 msec 단위의 시간입니다.</param>
        public void AddDuration(int msec)
        {
            // Not thread-safe and not overflow-checked; a negative msec lowers the total but never
            // clears an IsDone that is already set.
            this._duration += msec;

            // 제한시간 초과를 검사해서 시간을 넘겼으면
            // IsDone 값을 true 로 설정하여 는 업무 종료를 알림
            if (this.TimeoutOccurred)
                this.IsDone = true;
        }

        /// <summary>
        /// 프로퍼티를 초기화합니다.
        /// </summary>
        public void Reset()
        {
            // TimeOutTime is kept; only the counted time and the done flag start over.
            this._duration = 0;
            this.IsDone = false;
        }
    }
}
