// Stand-in for Unity's player loop (Unity is not on these machines): the scene's root objects, the
// scripts' life cycle by method name, coroutines and box triggers. The host runs it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Cena
    {
        internal static List<Transform> raizes = new List<Transform>();
        static List<Coroutine> rotinas = new List<Coroutine>();
        static HashSet<(Collider, Collider)> toques = new HashSet<(Collider, Collider)>();
        static Dictionary<(Type, string), MethodInfo> metodos = new Dictionary<(Type, string), MethodInfo>();
        static float relogio;

        /// <summary>Destroys every object of the scene and starts time afresh, for a new scene.</summary>
        public static void Limpar()
        {
            foreach (Transform raiz in raizes.ToList()) Object.Destroy(raiz.gameObject);
            rotinas.Clear();
            toques.Clear();
            Time.timeScale = 1;
        }

        /// <summary>One frame of the given seconds: pending Starts, Updates, coroutines, trails, then triggers.</summary>
        public static void RodarQuadro(float segundos)
        {
            Time.unscaledDeltaTime = segundos;
            Time.deltaTime = segundos * Time.timeScale;
            relogio += Time.deltaTime;
            List<MonoBehaviour> scripts = Componentes<MonoBehaviour>();
            List<Coroutine> pendentes = rotinas.ToList();
            foreach (MonoBehaviour s in scripts)
                if (Vivo(s) && !s.iniciado)
                {
                    s.iniciado = true;
                    Chamar(s, "Start");
                }
            foreach (MonoBehaviour s in scripts)
                if (Vivo(s)) Chamar(s, "Update");
            foreach (Coroutine r in pendentes)
                if (r.parada || !r.dono.gameObject.activeInHierarchy || !r.rotina.MoveNext()) rotinas.Remove(r);
            foreach (TrailRenderer rastro in Componentes<TrailRenderer>()) rastro.Registrar(relogio);
            // Triggers come from the physics step, which a stopped time scale does not run.
            if (Time.deltaTime > 0) Gatilhos();
        }

        static void Gatilhos()
        {
            List<Collider> ativos = Componentes<Collider>();
            var agora = new HashSet<(Collider, Collider)>();
            foreach (Collider a in ativos)
            {
                List<MonoBehaviour> ouvintes = a.gameObject.componentes.OfType<MonoBehaviour>()
                    .Where(s => Metodo(s, "OnTriggerEnter") != null).ToList();
                if (ouvintes.Count == 0) continue;
                foreach (Collider b in ativos)
                {
                    if (b == a || !a.Sobrepoe(b)) continue;
                    agora.Add((a, b));
                    if (toques.Contains((a, b))) continue;
                    foreach (MonoBehaviour s in ouvintes)
                        if (Vivo(s)) Chamar(s, "OnTriggerEnter", b);
                }
            }
            toques = agora;
        }

        /// <summary>The components of type T on the scene's active objects.</summary>
        internal static List<T> Componentes<T>() => Objetos().SelectMany(g => g.componentes.OfType<T>()).ToList();

        internal static IEnumerable<GameObject> Objetos()
        {
            var lista = new List<GameObject>();
            void Visitar(Transform t)
            {
                if (!t.gameObject.activeSelf) return;
                lista.Add(t.gameObject);
                foreach (Transform filho in t) Visitar(filho);
            }
            foreach (Transform raiz in raizes.ToList()) Visitar(raiz);
            return lista;
        }

        /// <summary>Awake, then OnEnable, for each script of an object that has become active, and below it.</summary>
        internal static void Ativar(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (MonoBehaviour m in g.componentes.OfType<MonoBehaviour>().ToList()) Despertar(m);
            foreach (Transform filho in g.transform) Ativar(filho.gameObject);
        }

        internal static void Despertar(MonoBehaviour m)
        {
            if (!m.gameObject.activeInHierarchy) return;
            if (!m.despertado)
            {
                m.despertado = true;
                Chamar(m, "Awake");
            }
            if (m.enabled) Chamar(m, "OnEnable");
        }

        internal static Coroutine Iniciar(MonoBehaviour dono, IEnumerator rotina)
        {
            var r = new Coroutine { dono = dono, rotina = rotina };
            if (rotina.MoveNext()) rotinas.Add(r);
            return r;
        }

        static bool Vivo(MonoBehaviour s) => s && s.enabled && s.gameObject.activeInHierarchy;

        static MethodInfo Metodo(MonoBehaviour s, string nome)
        {
            if (!metodos.TryGetValue((s.GetType(), nome), out MethodInfo m))
                metodos[(s.GetType(), nome)] = m = s.GetType().GetMethod(nome, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        static void Chamar(MonoBehaviour s, string nome, params object[] argumentos) =>
            Metodo(s, nome)?.Invoke(s, BindingFlags.DoNotWrapExceptions, null, argumentos.Length == 0 ? null : argumentos, null);
    }
}
