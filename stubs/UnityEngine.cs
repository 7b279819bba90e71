// Stand-in for the Unity engine's object model (Unity is not on these machines): objects, components,
// the transform hierarchy, cloning and the life cycle that Cena drives. No rendering, no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destruido;

        static bool Nulo(Object o) => o is null || o.destruido;
        public static bool operator ==(Object a, Object b) => Nulo(a) ? Nulo(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Nulo(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        internal Object Copia() => (Object)MemberwiseClone();

        /// <summary>
        /// Destroys at once: a GameObject leaves its parent at this point and reads as null
        /// straight away. Unity instead waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject g) g.transform.Soltar();
            o?.Marcar();
        }
        internal virtual void Marcar() => destruido = true;

        public static T Instantiate<T>(T original) where T : Object => Clonar(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clonar(original, parent, null);
        /// <summary>
        /// This stub ignores the rotation, unlike Unity, which gives the clone that rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clonar(original, null, position);

        // Clones the hierarchy; references into it are pointed at the clone, others (prefabs, assets) stay.
        static T Clonar<T>(T original, Transform pai, Vector3? posicao) where T : Object
        {
            GameObject go = original as GameObject ?? ((Component)(Object)original).gameObject;
            var mapa = new Dictionary<Object, Object>();
            GameObject copia = go.Copiar(mapa);
            copia.name = go.name + "(Clone)";
            foreach (Object novo in mapa.Values.Where(n => n.GetType().Assembly != typeof(Object).Assembly))
                foreach (FieldInfo campo in novo.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object valor = campo.GetValue(novo);
                    if (valor is Object o && mapa.TryGetValue(o, out Object n)) campo.SetValue(novo, n);
                    else if (valor is Object[] lista)
                    {
                        var nova = (Object[])lista.Clone();
                        for (int i = 0; i < nova.Length; i++)
                            if (nova[i] is not null && mapa.TryGetValue(nova[i], out Object m)) nova[i] = m;
                        campo.SetValue(novo, nova);
                    }
                }
            copia.transform.Anexar(pai);
            if (posicao != null) copia.transform.position = posicao.Value;
            Cena.Ativar(copia);
            return (T)mapa[original];
        }

        public static Object[] FindObjectsOfType(Type tipo)
        {
            var achados = Cena.Componentes<Component>().Where(tipo.IsInstanceOfType).ToArray();
            var lista = (Object[])Array.CreateInstance(tipo, achados.Length);
            achados.CopyTo(lista, 0);
            return lista;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> componentes = new List<Component>();
        bool ativo = true;

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.gameObject = this;
            componentes.Add(t);
            t.Anexar(null);
            foreach (Type tipo in components.Where(c => c != typeof(RectTransform))) AddComponent(tipo);
        }

        public Transform transform => (Transform)componentes[0];
        public bool activeSelf => ativo;
        public bool activeInHierarchy => ativo && !destruido && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating calls no OnDisable in this stub, unlike Unity, which calls it on each
        /// enabled script of the object and of those below it.
        /// </summary>
        public void SetActive(bool valor)
        {
            bool antes = activeInHierarchy;
            ativo = valor;
            if (!antes) Cena.Ativar(this);
        }

        public Component AddComponent(Type tipo)
        {
            var c = (Component)Activator.CreateInstance(tipo);
            c.gameObject = this;
            componentes.Add(c);
            if (activeInHierarchy && c is MonoBehaviour m) Cena.Despertar(m);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => componentes.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Cena.Objetos().FirstOrDefault(g => g.name == name);

        internal GameObject Copiar(Dictionary<Object, Object> mapa)
        {
            var c = (GameObject)Copia();
            mapa[this] = c;
            c.componentes = componentes.Select(k =>
            {
                var n = (Component)k.Copia();
                n.gameObject = c;
                n.Clonado();
                mapa[k] = n;
                return n;
            }).ToList();
            foreach (Transform filho in transform) filho.gameObject.Copiar(mapa).transform.Anexar(c.transform);
            return c;
        }

        internal override void Marcar()
        {
            base.Marcar();
            foreach (Component k in componentes) k.Marcar();
            foreach (Transform filho in transform) filho.gameObject.Marcar();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual void Clonado() { }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        Transform pai;
        List<Transform> filhos = new List<Transform>();

        public Transform parent { get => pai; set => SetParent(value); }
        /// <summary>
        /// In this stub the world position is only the sum of the parents' offsets. Unity also
        /// applies each parent's rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get => pai is null ? localPosition : pai.position + localPosition;
            set => localPosition = pai is null ? value : value - pai.position;
        }
        public int childCount => filhos.Count;
        public Transform GetChild(int index) => filhos[index];

        public void SetParent(Transform p)
        {
            Vector3 mundo = position;
            Anexar(p);
            position = mundo;
        }

        internal void Soltar() => (pai is null ? Cena.raizes : pai.filhos).Remove(this);
        internal void Anexar(Transform p)
        {
            Soltar();
            pai = p;
            (p is null ? Cena.raizes : p.filhos).Add(this);
        }

        public Transform Find(string n)
        {
            Transform atual = this;
            foreach (string parte in n.Split('/'))
                if ((atual = atual?.filhos.FirstOrDefault(f => f.name == parte)) is null) return null;
            return atual;
        }

        // Iterates a copy, so children may be destroyed on the way.
        public IEnumerator GetEnumerator() => filhos.ToList().GetEnumerator();

        internal override void Clonado()
        {
            pai = null;
            filhos = new List<Transform>();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        /// <summary>
        /// This stub always puts the rect's corner at 0,0. In Unity the pivot moves that corner, so
        /// with the default centred pivot it lies at minus half the size.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool despertado, iniciado;

        public Coroutine StartCoroutine(IEnumerator routine) => Cena.Iniciar(this, routine);
        public void StopCoroutine(Coroutine routine) => routine.parada = true;
        public static void print(object message) => Debug.Log(message);
        internal override void Clonado() => despertado = iniciado = false;
    }

    public class Coroutine
    {
        internal MonoBehaviour dono;
        internal IEnumerator rotina;
        internal bool parada;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>A box trigger: centre and size around the object's world position.</summary>
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Sobrepoe(Collider outro)
        {
            Vector3 d = transform.position + center - outro.transform.position - outro.center;
            Vector3 s = (size + outro.size) * 0.5f;
            return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y && Math.Abs(d.z) < s.z;
        }
    }

    /// <summary>Keeps what the scripts set, so that it can be read back.</summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public List<string> gatilhos = new List<string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) => gatilhos.Add(name);
        internal override void Clonado()
        {
            bools = new Dictionary<string, bool>(bools);
            gatilhos = new List<string>(gatilhos);
        }
    }

    public class MeshRenderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        Material[] proprios;

        // Like Unity, the first access gives this renderer its own copies of the materials.
        public Material[] materials => proprios ??= sharedMaterials.Select(m => (Material)m.Copia()).ToArray();
        public Material material => materials[0];
        internal override void Clonado() => proprios = null;
    }

    /// <summary>Records its object's world position each frame, and forgets points older than time.</summary>
    public class TrailRenderer : Component
    {
        public float time = 5;
        List<(Vector3 ponto, float quando)> pontos = new List<(Vector3, float)>();

        public int positionCount => pontos.Count;
        public Vector3 GetPosition(int index) => pontos[index].ponto;
        public void SetPosition(int index, Vector3 position) => pontos[index] = (position, pontos[index].quando);

        internal void Registrar(float agora)
        {
            Vector3 p = transform.position;
            if (pontos.Count == 0 || pontos[^1].ponto != p) pontos.Add((p, agora));
            pontos.RemoveAll(x => agora - x.quando > time);
        }
        internal override void Clonado() => pontos = new List<(Vector3, float)>();
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    // Art is not part of these scripts: blank placeholders.
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
    public class SerializeField : Attribute { }
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
}
