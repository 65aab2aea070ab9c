/*
 * A keyed job queue that runs up to _maxSimultaneous keys at once, in first-in order. Enqueue adds
 * a key once and attaches any later handlers for that key to it. Process starts jobs through the
 * abstract Process(K) while slots are free and the queue is not paused. The subclass must then
 * call FinishProcess(k, v), which frees the slot, runs OnDidProcess and then the key's handlers,
 * and either starts more work or raises OnDidStop.
 */
using System.Collections.Generic;

public abstract class OperationQueue<K, V>
{
	public delegate void OnDidStopHandler();
	public delegate void OnDidProcessHandler(K k, V v);

	public class EnqueueOperation
	{
		public OnDidProcessHandler handler;
		public EnqueueOperation(OnDidProcessHandler handler)
		{
			this.handler = handler;
		}
	}

	protected int _simultaneous;
	protected int _maxSimultaneous;

	protected Dictionary<K, List<EnqueueOperation>> _keys;
	protected List<K> _queue;
	protected bool _isPaused;

	public event OnDidStopHandler OnDidStop;
	public event OnDidProcessHandler OnDidProcess;

	protected abstract void Process(K k);

	public OperationQueue(int maxSimultaneous, int capacity)
	{
		_simultaneous = 0;
		_maxSimultaneous = maxSimultaneous;

		_queue = new List<K>(capacity);
		_keys = new Dictionary<K, List<EnqueueOperation>>(capacity);
	}

	public bool IsPaused
	{
		get
		{
			return _isPaused;
		}

		set
		{
			if(value != _isPaused)
			{
				_isPaused = value;
				if(!_isPaused)
					Process();
			}
		}
	}

	public bool IsRunning { get { return _simultaneous > 0; } }

	protected bool IsEmpty { get { return _queue.Count == 0; } }

	protected bool Contains(K k)
	{
		return _keys.ContainsKey(k);
	}

	protected EnqueueOperation EnqueueNew(K k, OnDidProcessHandler h)
	{
		List<EnqueueOperation> o = null;
		EnqueueOperation e = null;
		if(h != null)
		{
			o = new List<EnqueueOperation>(1);
			e = new EnqueueOperation(h);
			o.Add(e);
		}
        // With no handler a null list is stored, so the key still counts as queued.
        _keys[k] = o;
		_queue.Add(k);
		
		return e;
	}

	protected EnqueueOperation EnqueueExisting(K k, OnDidProcessHandler h)
	{
		EnqueueOperation e = null;
		if(h != null)
		{
			// A key stays in _keys while running, so enqueueing an active key attaches the handler
			// to the running job instead of queueing it again.
			var o = _keys[k];
			if(o == null)
			{
				o = new List<EnqueueOperation>(1);
				_keys[k] = o;
			}
			e = new EnqueueOperation(h);
			o.Add(e);
		}

		return e;
	}

	public EnqueueOperation Enqueue(K k, OnDidProcessHandler h = null)
	{
		EnqueueOperation o;
		if(!Contains(k))
			o = EnqueueNew(k, h);
		else
		o = EnqueueExisting(k, h);

		Process();

		return o;
	}

	protected void Process()
	{
		while(_simultaneous < _maxSimultaneous && !_isPaused && !IsEmpty)
			Dequeue();
	}

	protected void Dequeue()
	{
		K k = _queue[0];
		_queue.RemoveAt(0);
		_simultaneous++;
		Process(k);
	}

	protected void FinishProcess(K k, V v)
	{
		// k must be active, or the indexer throws. Removing it before the handlers run lets a
		// handler re-enqueue k as a new job.
		var clone = _keys[k];
		_keys.Remove(k);
		_simultaneous--;
		ProcessHandlers(clone, k, v);
		if (_simultaneous == 0 && (_isPaused || IsEmpty))
        {
            if (OnDidStop != null)
                OnDidStop();
        }
		else
			Process();
	}

	protected virtual uint ProcessHandlers(List<EnqueueOperation> ops, K k, V v)
	{
		uint n = 0;
		if(OnDidProcess != null)
		{
			++n;
			OnDidProcess(k, v);
		}

		if(ops != null)
		{
			foreach(EnqueueOperation op in ops)
			{
				if(op != null && op.handler != null)
				{
					++n;
					op.handler(k, v);
				}
			}
		}

		return n;
	}
}
