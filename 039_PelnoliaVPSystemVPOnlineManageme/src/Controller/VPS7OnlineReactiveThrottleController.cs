using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPOnlineManagement.Exception;
using Exception = System.Exception;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    /// <summary>
    /// Die Klasse <c>VPS7OnlineReactiveThrottleController</c> kommuniziert eine S7. Es wird ReactiveX verwendet.
    /// </summary>
    public class VPS7OnlineReactiveThrottleController : VPS7OnlineReactiveController
    {
        /// <summary>
        /// Wird gestartet sobald sich die Klasse vom S7 abmelden möchte.
        /// </summary>
        private CancellationTokenSource _cancellationSource;

        /// <summary>
        /// Holt den Wert der Verzögerung vor dem Senden der nächsten Anfrage bzw. bestimmt diesen.
        /// Im Fall von <c>0</c> wird die Anfrage sofort gesendet.
        /// </summary>
        public int ThrottleInMs { get; set; }

        /// <inheritdoc/>
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="T:Pelnolia.VPSystem.VPOnlineManagement.Controller.VPS7OnlineReactiveThrottleController" />-Klasse.
        /// </summary>
        /// <param name="pcCommunicationInterface">Interface vom Kommunikationsobjekt</param>
        /// <param name="throttleInMs">Wartezeit in Millisekunden vor dem Senden der nächsten Anfrage. <c>DEFAULTWERT = 250</c></param>
        public VPS7OnlineReactiveThrottleController(IVPPcCommunicationInterface pcCommunicationInterface, int throttleInMs = 250) : base(pcCommunicationInterface)
        {
            // One token source per login, shared by every pending delay; after LogOut cancels
            // it, no further cyclic request is rescheduled until LogIn replaces it.
            _cancellationSource = new CancellationTokenSource();
            ThrottleInMs = throttleInMs;
        }

        /// <summary>
        /// Ließt zyklisch einen Satz an Daten vom S7 aus. Asynchroner Aufruf.
        /// </summary>
        /// <param name="values">Zu lesende Datenpunkte</param>
        /// <returns></returns>
        public IObservable<IEnumerable<IVPValue>> ReadValuesCyclicAsync(IEnumerable<IVPValue> values)
        {
            var subject = new Subject<IEnumerable<IVPValue>>();
            if (!IsConnected)
            {
                // When not connected, the error is raised before the caller subscribes.
                subject.OnError(new VPOnlineDisconnectedException(this, "ReadValuesCyclicAsync"));
                return subject.AsObservable();
            }

            _readValuesInvokationData.Add(new VPInvokationDataObservable<IEnumerable<IVPValue>, IEnumerable<IVPValue>>
            {
                JobId = CreateReadValuesCommand(values, false).Execute(),
                InvokeParams = values,
                Subject = subject
            });
            return subject.AsObservable();
        }

        /// <summary>
        /// Bearbeitet das Ergebnis des ReadVariable-Aufrufs und führt anschließend einen neuen ReadVariable-Aufruf aus.
        /// </summary>
        /// <param name="invokationData">Jeweiligen Anfrage</param>
        protected override void HandleCyclicReadValuesTelegram(VPInvokationData<IEnumerable<IVPValue>, IEnumerable<IVPValue>> invokationData)
        {
            // The delay runs before the next request so that no more than one request per
            // ThrottleInMs goes out for this job; with 0 the request is sent without waiting.
            Task.Delay(ThrottleInMs, _cancellationSource.Token).ContinueWith(t =>
                {
                    if (CommunicationObject != null)
                    {
                        // The same invocation data is reused, so only the JobId is replaced and
                        // the existing subject keeps receiving the results.
                        invokationData.JobId = CreateReadValuesCommand(invokationData.InvokeParams, false).Execute();
                    }
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Bearbeitet das Ergebnis des GetSZL-Aufrufs und führt anschließend einen neuen GetSZL-Aufruf aus.
        /// </summary>
        /// <param name="invokationData">Jeweiligen Anfrage</param>
        protected override void HandleCyclicSzlTelegram(VPInvokationData<byte[], Tuple<ushort, ushort>> invokationData)
        {
            // Same throttling as for cyclic value reads, applied to the diagnostic list request.
            Task.Delay(ThrottleInMs, _cancellationSource.Token).ContinueWith(t =>
                {
                    if (CommunicationObject != null)
                    {
                        // Item1 and Item2 are passed unchanged to rebuild the identical request
                        // for the next cycle.
                        invokationData.JobId = CreateGetSzlCommand(invokationData.InvokeParams.Item1,
                            invokationData.InvokeParams.Item2).Execute();
                    }
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        public override bool LogIn()
        {
            // A source cancelled by an earlier LogOut is replaced, so cyclic requests are
            // throttled and rescheduled again after a new login.
            if (_cancellationSource.IsCancellationRequested)
                _cancellationSource = new CancellationTokenSource();
            return base.LogIn();
        }

        /// <inheritdoc/>
        /// <summary>
        /// Meldet die Klasse vom S7 ab und Offline.
        /// </summary>
        public override void LogOut()
        {
            // Cancel first so that no delayed request starts while the base logout is running.
            _cancellationSource.Cancel();
            base.LogOut();
        }
    }
}
