/*
 * Caches the results of matcher lookups in a list: Get scans the list on a miss and remembers any
 * item it finds, so later calls with that key skip the scan.
 */
using System;
using System.Collections.Generic;

namespace Game.Util {
  /**
   * A cache where the keys are to be found using thr given comparison function.
   */
  public class DictionaryCacheForList<K, V> where V : class {
    private Dictionary<K, V> _cache;
    private List<V> _source;
    private Func<K, V, bool> _finder;

    public DictionaryCacheForList(List<V> list, Func<K, V, bool > matcher) {
      _cache = new Dictionary<K, V>();
      _source = list;
      _finder = matcher;
    }

    public V Get(K key) {
      V result;
      if (!_cache.TryGetValue(key, out result)) {
        result = _source.Find((V value)=>_finder(key, value));
        // Null results are not cached, so an unmatched key rescans on every call and can match
        // items added later.
        if (result != null) {
          _cache.Add(key, result);
        }
      }
      return result;
    }
  }
}
