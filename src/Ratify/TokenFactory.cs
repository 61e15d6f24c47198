/*
 * Builds tokens from a pool and supplies the per-tier materials that Token.Refresh reads.
 */
using UnityEngine;
using FenbeTra;

namespace Ratify {
    public class TokenFactory : MonoBehaviour {
        [SerializeField] private Pool pool;
        [SerializeField] private Material[] tierMaterials = new Material[0];
        public Material[] TierMaterials { get { return tierMaterials; } }

        private void OnDestroy() {
            pool.DestroyAll();
        }

        public Token Create(TokenMemento memento) {
            var token = pool.Create<Token>();
            token.transform.localPosition = Vector3.zero;
            // Restoring must come before Refresh, which reads the restored tier and data.
            token.RestoreMemento(memento);
            token.Refresh();
            return token;
        }

        /// <summary>
        /// Only the data is set; every other field keeps the memento's defaults.
        /// </summary>
        public Token Create(Ratify.Data.Token data) {
            return Create(new TokenMemento {
                Data = { Value = data },
            });
        }

        public void Recycle(Token token) {
            Destroy(token.gameObject);
        }
    }
}
