namespace Pelnolia.VPSystem.VPManagement {
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static class VPMultiThreadedExtensions {
        /// <summary>
        /// Every extension here ignores its source argument and delegates to this one process-wide
        /// provider. Calls from different IVPMultiThreaded objects share the provider's state.
        /// </summary>
        private static IVPThreadProvider ThreadProvider {
            get { return VPThreadProvider.Instance; }
        }

        /// <summary>
        /// 비동기 종료(작업 종료) 지원 .NET 체계에서 제공하는 CancellationTokenSource 토큰 인스턴스를 생성합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <returns>비동기 종료(작업 종료) 지원 .NET 체계에서 제공하는 CancellationTokenSource 토큰 인스턴스</returns>
        public static CancellationTokenSource CreateCancellationTokenSource(this IVPMultiThreaded source) {
            // The token source comes from the provider. Pair it with
            // RegisterCancellationTokenSource so that SignalCancelOnRegisteredCancellationToken
            // can reach it.
            return ThreadProvider.CreateCancellationTokenSource();
        }

        /// <summary>
        /// CreateCancellationTokenSource 가 생성한 토큰으로 실행해 작업 종료(CancelAsync) 시그널을 전달할 때 예외 없이 종료되기 위해서는
        ///   작업 구현체가 결정하는 작업종료지점에 이 메서드(CancellationToken.ThrowIfCancellationRequested)를 호출해야 합니다.
        /// 이 호출이 없으면 구동중 작업에 대한 작업 종료(CancelAsync) 시그널을 무시하게 될 수 있습니다.
        /// (작업 구현체의 로직 구축에 따라 이 호출을 하지 못하는 경우 .NET 스레드 종료 메서드인 CancelAsyncand Abort 를 사용할 수 있으나 이것은 권장되지 않는 방법입니다.)
        /// (Vipa에서 스레드는 라이브러리 코딩 시 사용을 지양하는 것이 PD의 방침이며, 작업 구현체가 외부 제품군임을 전제하는 작업이 필요할 때 만 사용합니다.)
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <returns></returns>
        public static bool SignalCancelOnRegisteredCancellationToken(this IVPMultiThreaded source) {
            // Returns the provider's result unchanged. Cancellation only stops work that checks
            // its token, for example through ThrowIfCancellationRequested.
            return ThreadProvider.SignalCancelOnRegisteredCancellationToken();
        }

        /// <summary>
        /// 코일 라이브러리 설계 목표는 스레드 내부 깊이 감추어져 & 자동으로 관리하기 어려운 것을 일부 재설계하고, 병렬 처리 문제로 연결필요가 없습니다.
        /// 그러나 복잡한 멀티 스레드 병렬 처리가 필요한 경우, 각자 개발자 5CT Task 병렬 처리 프로그램이 가능하다는 것을 말하고 있습니다.
        /// 즉, Microsoft 5CT Task를 Pelnolia 구조도 여기서는 5CT Task C #에서 기억하는 날이나 것입니다만, 개발자 CancellationTokenSource가 커버를 만드는 것 같은 isCancellationComplete 과 달리 C #의 CancellationTokenSource 클래스를 파트너 관계로 한다 전용 RegisterCancellationTokenSource 메서드를 만들었습니다.하고있어.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="task">Pelnolia Library 에서 Run으로 간단히 구동한 Task 인스턴스</param>
        /// <param name="cancellation">작업 종료(CancelAsync)구현 작업 용도로 생성한 CancellationTokenSource 인스턴스</param>
        public static void RegisterCancellationTokenSource(this IVPMultiThreaded source, Task task, CancellationTokenSource cancellation) {
            // Registers the task and token pair with the shared provider, not with source. A
            // registration made through one object is therefore seen through all others.
            ThreadProvider.RegisterCancellationTokenSource(task, cancellation);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는 작업(Task)을 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartTask(this IVPMultiThreaded source, ThreadStart methodPointer) {
            // Starts a parameterless method and returns its Task. Exceptions thrown inside surface
            // only when the Task is waited on or observed.
            return ThreadProvider.StartTask(methodPointer);
        }

        /// <summary>
        /// 매개 변수를 받는 메서드 포인터를 코드 블록에서 참조하는 작업(Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param">매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartTask<TR, TP>(this IVPMultiThreaded source, Func<TP, TR> methodPointer, TP param) {
            // The single parameter is passed through to the method, and the result comes back via
            // Task<TR>.Result.
            return ThreadProvider.StartTask(methodPointer, param);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는 작업(Task)을 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartAttachedTask(this IVPMultiThreaded source, ThreadStart methodPointer) {
            // The attached variants differ from StartTask only in how the provider creates the
            // task. The parent and child behavior follows the provider's creation options.
            return ThreadProvider.StartAttachedTask(methodPointer);
        }

        /// <summary>
        /// 매개 변수를 받는 메서드 포인터를 코드 블록에서 참조하는 작업(Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param">매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartAttachedTask<TR, TP>(this IVPMultiThreaded source, Func<TP, TR> methodPointer, TP param) {
            // One-parameter form of the attached start. The result is read from the returned
            // Task<TR>.
            return ThreadProvider.StartAttachedTask(methodPointer, param);
        }

        /// <summary>
        /// 매개 변수를 2개 받는 메서드 포인터를 코드 블록에서 참조하는 작업(Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param1">첫 번째 매개 변수를 받는 메서드 포인터</param>
        /// <param name="param2">두 번째 매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartAttachedTask<TR, TP1, TP2>(this IVPMultiThreaded source, Func<TP1, TP2, TR> methodPointer, TP1 param1, TP2 param2) {
            // Two-parameter form. The arguments are handed on in the order param1, param2.
            return ThreadProvider.StartAttachedTask(methodPointer, param1, param2);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는 장기 실행 작업(Long-Run Task)을 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartLongRunTask(this IVPMultiThreaded source, ThreadStart methodPointer) {
            // Long-running variant for work that keeps a thread busy for a long time, as opposed
            // to short pool work.
            return ThreadProvider.StartLongRunTask(methodPointer);
        }

        /// <summary>
        /// 매개 변수를 받는 메서드 포인터를 코드 블록에서 참조하는 장기 실행 작업(Long-Run Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param">매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartLongRunTask<TR, TP>(this IVPMultiThreaded source, Func<TP, TR> methodPointer, TP param) {
            // One-parameter long-running form. The return value comes through the returned
            // Task<TR>.
            return ThreadProvider.StartLongRunTask(methodPointer, param);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는 장기 실행 작업(Long-Run Task)을 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartAttachedLongRunTask(this IVPMultiThreaded source, ThreadStart methodPointer) {
            // Combines the attached and long-running choices. Both are made inside the provider.
            return ThreadProvider.StartAttachedLongRunTask(methodPointer);
        }

        /// <summary>
        /// 매개 변수를 받는 메서드 포인터를 코드 블록에서 참조하는 장기 실행 작업(Long-Run Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param">매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartAttachedLongRunTask<TR, TP>(this IVPMultiThreaded source, Func<TP, TR> methodPointer, TP param) {
            // One-parameter form of the attached long-running start.
            return ThreadProvider.StartAttachedLongRunTask(methodPointer, param);
        }

        /// <summary>
        /// 매개 변수를 2개 받는 메서드 포인터를 코드 블록에서 참조하는 장기 실행 작업(Long-Run Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param1">첫 번째 매개 변수를 받는 메서드 포인터</param>
        /// <param name="param2">두 번째 매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartAttachedLongRunTask<TR, TP1, TP2>(this IVPMultiThreaded source, Func<TP1, TP2, TR> methodPointer, TP1 param1, TP2 param2) {
            // Two-parameter form of the attached long-running start, with the arguments in the
            // order given.
            return ThreadProvider.StartAttachedLongRunTask(methodPointer, param1, param2);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 작업(Task)을 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartTaskObserved(this IVPMultiThreaded source, Action<CancellationToken> methodPointer) {
            // The method receives a CancellationToken and must check it itself. Without those
            // checks a cancel request has no effect on the running body.
            return ThreadProvider.StartTaskObserved(methodPointer);
        }

        /// <summary>
        /// 매개 변수를 받는 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 작업(Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param">매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartTaskObserved<TR, TP>(this IVPMultiThreaded source, Func<TP, CancellationToken, TR> methodPointer, TP param) {
            // The token is the last argument of methodPointer, after the caller's parameter.
            return ThreadProvider.StartTaskObserved(methodPointer, param);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 작업(Task)을 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartAttachedTaskObserved(this IVPMultiThreaded source, Action<CancellationToken> methodPointer, CancellationTokenSource cancellation) {
            // This overload hands the caller's own token source to the provider. The caller can
            // cancel through that source directly instead of through the registered one.
            return ThreadProvider.StartAttachedTaskObserved(methodPointer, cancellation);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 작업(Task)을 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartAttachedTaskObserved(this IVPMultiThreaded source, Action<CancellationToken> methodPointer) {
            // Without a cancellation argument the token comes from the provider, so cancel it
            // through the provider's signalling call.
            return ThreadProvider.StartAttachedTaskObserved(methodPointer);
        }

        /// <summary>
        /// 매개 변수를 받는 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 작업(Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param">매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartAttachedTaskObserved<TR, TP>(this IVPMultiThreaded source, Func<TP, CancellationToken, TR> methodPointer, TP param) {
            // One-parameter observed attached form. The token follows param in the delegate.
            return ThreadProvider.StartAttachedTaskObserved(methodPointer, param);
        }

        /// <summary>
        /// 매개 변수를 2개 받는 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 작업(Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param1">첫 번째 매개 변수를 받는 메서드 포인터</param>
        /// <param name="param2">두 번째 매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartAttachedTaskObserved<TR, TP1, TP2>(this IVPMultiThreaded source, Func<TP1, TP2, CancellationToken, TR> methodPointer, TP1 param1, TP2 param2) {
            // Two-parameter observed attached form, with the delegate order param1, param2, token.
            return ThreadProvider.StartAttachedTaskObserved(methodPointer, param1, param2);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 장기 실행 작업(Long-Run Task)을 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartLongRunTaskObserved(this IVPMultiThreaded source, Action<CancellationToken> methodPointer) {
            // Observed long-running form. The method must poll the token, since this work is
            // expected to run long.
            return ThreadProvider.StartLongRunTaskObserved(methodPointer);
        }

        /// <summary>
        /// 매개 변수를 받는 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 장기 실행 작업(Long-Run Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param">매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartLongRunTaskObserved<TR, TP>(this IVPMultiThreaded source, Func<TP, CancellationToken, TR> methodPointer, TP param) {
            // One-parameter observed long-running form. The token is passed after param.
            return ThreadProvider.StartLongRunTaskObserved(methodPointer, param);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 장기 실행 작업(Long-Run Task)을 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartAttachedLongRunTaskObserved(this IVPMultiThreaded source, Action<CancellationToken> methodPointer, CancellationTokenSource cancellation) {
            // Uses the caller's token source, as in the attached overload that takes one.
            return ThreadProvider.StartAttachedLongRunTaskObserved(methodPointer, cancellation);
        }

        /// <summary>
        /// 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 장기 실행 작업(Long-Run Task)을 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 구동하며 생성한 Task 인스턴스</returns>
        public static Task StartAttachedLongRunTaskObserved(this IVPMultiThreaded source, Action<CancellationToken> methodPointer) {
            // Without a token source the provider supplies the token.
            return ThreadProvider.StartAttachedLongRunTaskObserved(methodPointer);
        }

        /// <summary>
        /// 매개 변수를 받는 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 장기 실행 작업(Long-Run Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param">매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartAttachedLongRunTaskObserved<TR, TP>(this IVPMultiThreaded source, Func<TP, CancellationToken, TR> methodPointer, TP param) {
            // One-parameter observed attached long-running form.
            return ThreadProvider.StartAttachedLongRunTaskObserved(methodPointer, param);
        }

        /// <summary>
        /// 매개 변수를 2개 받는 메서드 포인터를 코드 블록에서 참조하는데 비동기 종료(작업 종료) 감지를 지원하는 장기 실행 작업(Long-Run Task)을 파라미터와 함께 구동하고 그 Task 객체를 반환합니다.
        /// 실행할 작업의 코드 블록 구현의 종료를 감지하기 위해 실행 중 주기적으로 작업 종료(CancelAsync) 시그널 토큰을 모니터링할 메서드 포인터 구현은 작업의 격리 수준이 별도로 준수되어야 합니다.
        /// 작업 격리 수준에 대한 내용은 MSDN에서 "System.Threading.Tasks.Task(TaskCreationOptions)" 항목을 참고하세요.
        /// </summary>
        /// <param name="source">Vipa에서의 MultiThreaded 스레드 모델 객체</param>
        /// <param name="methodPointer">매개 변수를 받는 메서드 포인터</param>
        /// <param name="param1">첫 번째 매개 변수를 받는 메서드 포인터</param>
        /// <param name="param2">두 번째 매개 변수를 받는 메서드 포인터</param>
        /// <returns>해당 메서드 포인터를 파라미터와 함께 구동하며 생성한 Task 인스턴스</returns>
        public static Task<TR> StartAttachedLongRunTaskObserved<TR, TP1, TP2>(this IVPMultiThreaded source, Func<TP1, TP2, CancellationToken, TR> methodPointer, TP1 param1, TP2 param2) {
            // Two-parameter observed attached long-running form, with the delegate order param1,
            // param2, token.
            return ThreadProvider.StartAttachedLongRunTaskObserved(methodPointer, param1, param2);
        }
    }
}
