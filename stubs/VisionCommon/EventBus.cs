// Stand-in for the host platform's event bus (VisionCommon): every published message goes through one System.Reactive subject.
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Aurora.Api;

namespace VisionCommon
{
    public class EventBus
    {
        private readonly ISubject<EventMessage> _subject = Subject.Synchronize(new Subject<EventMessage>());

        /// <summary>
        /// Subscribers run on the publishing thread, in the order they subscribed.
        /// </summary>
        public void Publish(EventMessage msg)
        {
            _subject.OnNext(msg);
        }

        /// <summary>The messages whose id is eventId.</summary>
        public IObservable<EventMessage> AsObservable(string eventId)
        {
            return _subject.Where(x => x.EventId == eventId);
        }
    }
}
