using System.Collections.Generic;

/// <summary>
/// Smooths a stream of samples: the mean of the last size samples. It starts as if size
/// samples of the initial value had come in.
/// </summary>
public class AverageFilter
{
    public float _lastValue;

    int _size;
    Queue<float> _samples = new Queue<float>();
    float _sum;

    public AverageFilter(int size, float initial)
    {
        _size = size < 1 ? 1 : size;
        for (int i = 0; i < _size; i++)
        {
            _samples.Enqueue(initial);
        }
        _sum = initial * _size;
        _lastValue = initial;
    }

    public float Filter(float sample)
    {
        _samples.Enqueue(sample);
        _sum += sample - _samples.Dequeue();
        _lastValue = _sum / _size;
        return _lastValue;
    }
}
